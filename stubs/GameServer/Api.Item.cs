/*
 * URLs of items, gold, presents and serials: the item shop (crystals), selling and using items
 * (boosts), the crystal store's list and purchase check (the purchase itself is the phone store's,
 * which comes back unpaid), the present box, serial campaigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;

namespace GameServer
{
	public sealed partial class Api
	{
		private const int PresentPageSize = 10;
		private const int BoostSeconds = 3600;

		//==========================================================================================
		// Items
		//==========================================================================================

		/// <summary>
		/// ItemShopListModel: a list as result (sId, iId, crystal, iName, itext).
		/// </summary>
		[Url("ajax/item/itemshoplist")]
		object ItemShopList(Call call)
		{
			Player player = call.Player;
			return Master.Shop.Select(entry => new Dictionary<string, object>
			{
				{ "sId", entry.sId },
				{ "iId", entry.iId },
				{ "crystal", entry.crystal },
				{ "iName", Master.GetItem(entry.iId).name },
				{ "itext", Master.GetItem(entry.iId).text },
			}).ToList();
		}

		/// <summary>
		/// RequestItemBuy (sId, num, nowCrystal) -> crystals left and the items.
		/// </summary>
		[Url("ajax/item/buyitembycrystal")]
		object BuyItem(Call call)
		{
			Player player = call.Player;
			int sId = call.Int("sId");
			int num = call.Int("num");
			Master.ShopEntry entry = Master.Shop.FirstOrDefault(e => e.sId == sId);
			if (entry == null) { throw new ApiException(Error.ERR_ITEM_EMPTY_ITEM_ID); }
			if (num <= 0) { throw new ApiException(Error.Unknown); }
			SpendCrystal(call, player, entry.crystal * num);
			State.AddItem(player, entry.iId, num);
			return new Dictionary<string, object> { { "crystal", player.status.crystal }, { "items", player.items } };
		}

		/// <summary>
		/// ItemSellItemSendParam (iId, sellNum) -> the gold got, money and the items.
		/// </summary>
		[Url("ajax/item/sellitem")]
		object SellItem(Call call)
		{
			Player player = call.Player;
			int iId = call.Int("iId");
			int num = call.Int("sellNum");
			if (iId <= 0) { throw new ApiException(Error.ERR_ITEM_EMPTY_ITEM_ID); }
			if (num <= 0) { throw new ApiException(Error.ERR_ITEM_EMPTY_SELL_NUM); }
			Item item = player.items.FirstOrDefault(i => i.iId == iId);
			if (item == null) { throw new ApiException(Error.ERR_ITEM_EMPTY_ITEM_ID); }
			int sellMoney = item.price * num;
			TakeItem(player, iId, num, Error.ERR_ITEM_EMPTY_SELL_NUM);
			player.status.money += sellMoney;
			return new Dictionary<string, object>
			{
				{ "sellMoney", sellMoney },
				{ "money", player.status.money },
				{ "items", player.items },
				{ "achievements", new List<object>() },
			};
		}

		/// <summary>
		/// RequestUse (iId): starts the item's boost for an hour -> the status and the items.
		/// ERR_ITEM_NOT_USE for an item that is no boost or that the player lacks.
		/// </summary>
		[Url("ajax/item/useboost")]
		object UseBoost(Call call)
		{
			Player player = call.Player;
			int iId = call.Int("iId");
			int boostType = Master.BoostTypeOf(iId);
			if (boostType == 0) { throw new ApiException(Error.ERR_ITEM_NOT_USE); }
			TakeItem(player, iId, 1, Error.ERR_ITEM_NOT_USE);
			DateTime end = State.Now().AddSeconds(BoostSeconds);
			player.boostEnd = end;
			player.status.boostType = boostType;
			player.status.boostItemId = iId;
			player.status.boostEffectTime = BoostSeconds;
			player.status.boostEndDate = new BoostDate { date = end.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss"), timezone = "UTC" };
			return new Dictionary<string, object> { { "userStatus", player.status }, { "items", player.items } };
		}

		//==========================================================================================
		// Crystal store
		//==========================================================================================

		[Url("ajax/gold/purchaseitemlist")]
		object PurchaseItemList(Call call)
		{
			Player player = call.Player;
			return new Dictionary<string, object> { { "shopList", Master.PurchaseItems } };
		}

		/// <summary>
		/// UserCanPurchaseSendParam (productId, safetyLockPassword): whether the player may buy the
		/// product: the parental lock's password must match when it is on
		/// (ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID), the product must be sold
		/// (ERR_GOLD_CHARGE_IS_NOT_ENABLED).
		/// </summary>
		[Url("ajax/gold/canpurchase")]
		object CanPurchase(Call call)
		{
			Player player = call.Player;
			string productId = call.OptStr("productId");
			if (player.info.parentPass != 0 && call.OptStr("safetyLockPassword") != player.parentPassword)
			{
				throw new ApiException(Error.ERR_GOLD_SAFETY_LOCK_PASSWORD_IS_NOT_VALID);
			}
			if (!Master.PurchaseItems.Any(p => p.productId == productId))
			{
				throw new ApiException(Error.ERR_GOLD_CHARGE_IS_NOT_ENABLED);
			}
			return new Dictionary<string, object>();
		}

		//==========================================================================================
		// Presents
		//==========================================================================================

		/// <summary>
		/// PresentListSendParam (page, from 0) -> the page's presents and the number of pages.
		/// </summary>
		[Url("ajax/present/list")]
		object PresentList(Call call)
		{
			Player player = call.Player;
			int page = call.Int("page");
			if (page < 0) { throw new ApiException(Error.Unknown); }
			int pages = Math.Max(1, (player.presents.Count + PresentPageSize - 1) / PresentPageSize);
			return new Dictionary<string, object>
			{
				{ "pageNumMax", pages },
				{ "userPresents", player.presents.Skip(page * PresentPageSize).Take(PresentPageSize).ToList() },
			};
		}

		/// <summary>
		/// PresentReceiveSendParam (ids) -> PresentReceiveModel: each present of the box named goes
		/// to the player (cards with their units, weapons, items, gold, crystals, soul) and leaves
		/// the box.
		/// </summary>
		[Url("ajax/present/receive")]
		object PresentReceive(Call call)
		{
			Player player = call.Player;
			List<string> ids = call.StrList("ids");
			List<Card> cards = new List<Card>();
			List<Weapon> weapons = new List<Weapon>();
			int received = 0;
			foreach (string id in ids)
			{
				Present present = player.presents.FirstOrDefault(p => p.id == id);
				if (present == null) { continue; }
				string[] val = present.val.Split(',');
				int first = int.Parse(val[0]);
				int count = val.Length > 1 ? int.Parse(val[1]) : 1;
				switch (present.type)
				{
				case 1: cards.Add(State.AddCard(player, first)); break;
				case 2: player.status.money += first; break;
				case 5: player.status.crystal += first; break;
				case 6: weapons.Add(State.AddWeapon(player, first)); break;
				case 8: State.AddItem(player, first, count); break;
				case 9: player.status.soul += first; break;
				}
				player.presents.Remove(present);
				received++;
			}
			player.status.presentNum = player.presents.Count;
			List<Unit> units = player.decks[0].units.Where(u => cards.Any(c => c.ucId == u.ucId)).ToList();
			return new Dictionary<string, object>
			{
				{ "receivePresentNum", received },
				{ "userStatus", player.status },
				{ "userCards", cards },
				{ "userWeapons", weapons },
				{ "units", units },
				{ "achievements", new List<object>() },
			};
		}

		//==========================================================================================
		// Serials
		//==========================================================================================

		/// <summary>
		/// SerialListModel: the serial campaigns on now.
		/// </summary>
		[Url("ajax/serial/list")]
		object SerialList(Call call)
		{
			Player player = call.Player;
			string end = State.Now().Date.AddDays(30).ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
			return new Dictionary<string, object>
			{
				{ "serials", Master.Serials.Select(s => new Dictionary<string, object>
					{
						{ "id", s.id },
						{ "name", s.name },
						{ "endDate", new BoostDate { date = end } },
					}).ToList()
				},
			};
		}

		/// <summary>
		/// SerialInputModel.Request (id, code): the campaign's present goes to the present box,
		/// once per player; the answer's message says so.
		/// </summary>
		[Url("ajax/serial/input")]
		object SerialInput(Call call)
		{
			Player player = call.Player;
			int id = call.Int("id");
			string code = call.OptStr("code").Trim();
			if (id <= 0) { throw new ApiException(Error.ERR_SERIAL_EMPTY_ID); }
			if (code.Length == 0) { throw new ApiException(Error.ERR_SERIAL_EMPTY_CODE); }
			Master.Serial serial = Master.Serials.FirstOrDefault(s => s.id == id);
			if (serial == null) { throw new ApiException(Error.ERR_SERIAL_NOT_INPUT_PERIOD); }
			if (!string.Equals(code, serial.code, StringComparison.OrdinalIgnoreCase)) { throw new ApiException(Error.ERR_SERIAL_CODE_IS_INVALID); }
			if (player.usedSerials.Contains(id)) { throw new ApiException(Error.ERR_SERIAL_CODE_IS_ALREADY_USED); }
			player.usedSerials.Add(id);
			State.AddPresent(player, serial.present.type, serial.present.val, serial.present.name);
			return new Dictionary<string, object> { { "message", serial.present.name + " was sent to the present box." } };
		}
	}
}
