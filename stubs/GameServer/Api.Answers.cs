/*
 * Parts of answers that many URLs share: the player's lists as DeckAllListModel.Param reads them,
 * the registration data (UserRegisterModel / RegistAuth*Model), units as UnitModel.Param, helpers
 * as HelperInfo (FriendInfo).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;

namespace GameServer
{
	public sealed partial class Api
	{
		/// <summary>
		/// decks, cards, weapons, items (DeckAllListModel.Param and the models extending it).
		/// </summary>
		public static Dictionary<string, object> DeckAll(Player player)
		{
			return new Dictionary<string, object>
			{
				{ "decks", player.decks },
				{ "cards", player.cards },
				{ "weapons", player.weapons },
				{ "items", player.items },
			};
		}

		/// <summary>
		/// DeckAll plus userId, uh, userInfo, userStatus, addParameter.
		/// </summary>
		public static Dictionary<string, object> PlayerData(Player player)
		{
			Dictionary<string, object> data = DeckAll(player);
			data["userId"] = player.info.id;
			data["uh"] = UserHash(player);
			data["userInfo"] = player.info;
			data["userStatus"] = player.status;
			data["addParameter"] = player.addParameter;
			return data;
		}

		public static string UserHash(Player player)
		{
			return player.token.Substring(0, 8);
		}

		/// <summary>
		/// A user as a helper or friend (FriendInfo / HelperInfo): profile, status and the leader
		/// of the first deck with its weapon.
		/// </summary>
		public static Dictionary<string, object> FriendInfo(Player owner, Player other)
		{
			Unit leader = other.decks[0].units.FirstOrDefault(u => u.odrNo == 0) ?? other.decks[0].units.First();
			Card card = other.FindCard(leader.ucId);
			Weapon weapon = other.FindWeapon(leader.uwId);
			return new Dictionary<string, object>
			{
				{ "following", owner != null && owner.follows.Contains(other.info.id) },
				{ "follower", owner != null && other.follows.Contains(owner.info.id) },
				{ "userInfo", other.info },
				{ "userStatus", other.status },
				{ "equipment", leader },
				{ "card", card },
				{ "weapon", weapon ?? (object)new Weapon { wId = -1 } },
			};
		}

		/// <summary>
		/// The NPC helper (HelperInfo): a user id of 0 with a master card and its default weapon.
		/// </summary>
		public static Dictionary<string, object> NpcHelper()
		{
			Card card = Master.Clone(Master.GetCard(Master.NpcCardId));
			card.ucId = "0";
			return new Dictionary<string, object>
			{
				{ "following", false },
				{ "follower", false },
				{ "adventureFlag", true },
				{ "userInfo", new UserInfo { id = Master.NpcUserId, name = "Guide", comment = "I will help you." } },
				{ "userStatus", Master.NewStatus() },
				{ "equipment", new Unit { ucId = "0", uwId = "0", odrNo = 0 } },
				{ "card", card },
				{ "weapon", new Weapon { wId = -1 } },
			};
		}

		/// <summary>
		/// Spends num crystals of the player (ERR_CRYSTAL_NOT_ENOUGH when there are too few). The
		/// client sends the number it shows (nowCrystal); when that is not the server's, the
		/// spending still goes through and the code is ERR_CRYSTAL_USED_ERR (else None), which
		/// the answers of the callers that take it as success (with the result) carry.
		/// </summary>
		public static Error SpendCrystal(Call call, Player player, int num)
		{
			Error code = (call.Has("nowCrystal") && call.Int("nowCrystal") != player.status.crystal) ? Error.ERR_CRYSTAL_USED_ERR : Error.None;
			if (player.status.crystal < num)
			{
				throw new ApiException(Error.ERR_CRYSTAL_NOT_ENOUGH);
			}
			player.status.crystal -= num;
			return code;
		}

		/// <summary>
		/// An answer with its error code and result.
		/// </summary>
		public static Reply Answer(Error code, object result)
		{
			return new Reply { error = (int)code, result = result };
		}
	}
}
