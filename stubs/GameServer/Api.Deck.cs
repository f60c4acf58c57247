/*
 * URLs of the party and its equipment: deck lists and edits, unit sell, weapons (default weapons,
 * compose, evolve, sell), card detail, limit break (exceed) and the soul board (skill tree).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;

namespace GameServer
{
	public sealed partial class Api
	{
		// 武器強化: 1レベルごとの上昇値
		private const int ComposeAtk = 2;
		private const int ComposeDef = 1;
		private const int ComposeHit = 1;
		private const int ComposeAgi = 1;

		[Url("ajax/deck/alllist")]
		object DeckAllList(Call call)
		{
			return DeckAll(call.Player);
		}

		/// <summary>
		/// DefaultWeaponModel: the default weapon of each weapon type (uwId "0": owned by no one).
		/// </summary>
		[Url("ajax/deck/defaultweapon")]
		object DefaultWeapon(Call call)
		{
			return new Dictionary<string, object> { { "weapons", Master.DefaultWeapons.Select(w => Master.Clone(Master.GetWeapon(w))).ToList() } };
		}

		/// <summary>
		/// DeckUpdateDeckSendParam (dn; ueid0..3: the party in order, "-1" for none) -> DeckAll.
		/// The leader (ueid0) must be set.
		/// </summary>
		[Url("ajax/deck/updatedeck")]
		object UpdateDeck(Call call)
		{
			Player player = call.Player;
			int dn = call.Int("dn");
			if (dn < 0 || dn >= player.decks.Count) { throw new ApiException(Error.Unknown); }
			Deck deck = player.decks[dn];
			List<Unit> party = new List<Unit>();
			for (int i = 0; i < 4; i++)
			{
				string ueid = call.Str("ueid" + i);
				Unit unit = deck.units.FirstOrDefault(u => u.ueId == ueid);
				if (unit == null && ueid != "-1") { throw new ApiException(Error.ERR_DECK_NO_SET_CARD); }
				party.Add(unit);
			}
			if (party[0] == null) { throw new ApiException(Error.ERR_DECK_NO_SET_CARD); }
			foreach (Unit unit in deck.units)
			{
				unit.odrNo = -1;
			}
			for (int i = 0; i < party.Count; i++)
			{
				if (party[i] != null) { party[i].odrNo = i; }
			}
			return DeckAll(player);
		}

		/// <summary>
		/// DeckUpdateEquipmentSendParam (ueid, uwid; "-1" or "0" takes the weapon off) -> DeckAll.
		/// The unit holds it in every deck; a weapon is held by one unit at a time.
		/// </summary>
		[Url("ajax/deck/updateequipment")]
		object UpdateEquipment(Call call)
		{
			Player player = call.Player;
			string ueid = call.Str("ueid");
			string uwid = call.Str("uwid");
			if (!player.decks.Any(d => d.units.Any(u => u.ueId == ueid))) { throw new ApiException(Error.ERR_DECK_NO_SET_CARD); }
			if (uwid != "-1" && uwid != "0" && player.FindWeapon(uwid) == null) { throw new ApiException(Error.ERR_DECK_EMPTY_WEAPON_ID); }
			foreach (Unit unit in player.decks.SelectMany(d => d.units).Where(u => u.ueId == ueid || u.uwId == uwid))
			{
				unit.uwId = (unit.ueId == ueid && uwid != "-1") ? uwid : "0";
			}
			return DeckAll(player);
		}

		/// <summary>
		/// DeckSellCardSendParam (ucid0..9, "-1" for none) -> DeckAll, the gold got (sell: 100 a
		/// rarity star of each card) and money; a card that stands in a party of any deck is not
		/// sold (the client does not let it be chosen).
		/// </summary>
		[Url("ajax/deck/sellcard")]
		object SellCard(Call call)
		{
			Player player = call.Player;
			List<Card> sold = new List<Card>();
			for (int i = 0; i < 10; i++)
			{
				string ucid = call.Str("ucid" + i);
				if (ucid == "-1") { continue; }
				Card card = player.FindCard(ucid);
				if (card == null) { throw new ApiException(Error.ERR_DECK_NO_SET_CARD); }
				if (player.decks.Any(d => d.units.Any(u => u.ucId == ucid && u.odrNo >= 0))) { throw new ApiException(Error.Unknown); }
				if (!sold.Contains(card)) { sold.Add(card); }
			}
			int sell = sold.Sum(c => 100 * c.rar);
			foreach (Card card in sold)
			{
				player.cards.Remove(card);
				foreach (Deck deck in player.decks)
				{
					deck.units.RemoveAll(u => u.ucId == card.ucId);
				}
			}
			player.status.money += sell;
			Dictionary<string, object> result = DeckAll(player);
			result["sell"] = sell;
			result["money"] = player.status.money;
			return result;
		}

		private Card OwnedCard(Call call, Player player, Error notFound)
		{
			Card card = player.FindCard(call.Str("ucId"));
			if (card == null) { throw new ApiException(notFound); }
			return card;
		}

		/// <summary>
		/// DeckUserCardDetailModel.CardDetail of a card.
		/// </summary>
		private static Dictionary<string, object> CardDetail(Card card)
		{
			return new Dictionary<string, object>
			{
				{ "cId", card.cId },
				{ "text", Master.GetCard(card.cId).desc },
				{ "cvName", card.cvName },
				{ "lsId", card.lsId },
				{ "lsName", card.lsName },
				{ "lsDesc", card.lsDesc },
				{ "asId1", card.asId1 },
				{ "asDesc1", card.asDesc1 },
				{ "asSp1", card.asSp1 },
				{ "asRange1", card.asRange1 },
				{ "asId2", card.asId2 },
				{ "asDesc2", card.asDesc2 },
				{ "asSp2", card.asSp2 },
				{ "asRange2", card.asRange2 },
			};
		}

		/// <summary>
		/// DeckUserCardDetailSendParam (ucId) -> the card's detail.
		/// </summary>
		[Url("ajax/deck/usercarddetail")]
		object UserCardDetail(Call call)
		{
			Card card = OwnedCard(call, call.Player, Error.Unknown);
			return new Dictionary<string, object> { { "cardDetail", CardDetail(card) } };
		}

		//==========================================================================================
		// Limit break (exceed)
		//==========================================================================================

		/// <summary>
		/// SkillTreeListModel.ExceedCost: the next limit break of a card costs its count + 1
		/// Runes of Power.
		/// </summary>
		private static List<Dictionary<string, object>> ExceedCost(Card card)
		{
			return new List<Dictionary<string, object>>
			{
				new Dictionary<string, object> { { "exceedType", 1 }, { "iId", 100120 }, { "name", Master.GetItem(100120).name }, { "num", card.exceedCnt + 1 } },
			};
		}

		private static readonly Dictionary<string, int> ExceedAddParam = new Dictionary<string, int>
		{
			{ "hp", 20 }, { "sp", 5 }, { "atk", 5 }, { "def", 5 }, { "hit", 3 }, { "agi", 3 },
		};

		/// <summary>
		/// DeckExceedSendParam (ucId, exceedType) -> the card after the limit break and the items.
		/// </summary>
		[Url("ajax/deck/exceed")]
		object Exceed(Call call)
		{
			Player player = call.Player;
			Card card = OwnedCard(call, player, Error.ERR_SKILL_NOT_FOUND_CARD);
			int exceedType = call.Int("exceedType");
			Dictionary<string, object> cost = ExceedCost(card).FirstOrDefault(c => (int)c["exceedType"] == exceedType);
			if (cost == null || card.exceedCnt >= card.exceedMaxCnt) { throw new ApiException(Error.Unknown); }
			TakeItem(player, (int)cost["iId"], (int)cost["num"], Error.ERR_SKILL_NOT_ENOUGH_ITEM);
			card.exceedCnt++;
			card.addHp += ExceedAddParam["hp"];
			card.addSp += ExceedAddParam["sp"];
			card.addAtk += ExceedAddParam["atk"];
			card.addDef += ExceedAddParam["def"];
			card.addHit += ExceedAddParam["hit"];
			card.addAgi += ExceedAddParam["agi"];
			return new Dictionary<string, object> { { "card", card }, { "items", player.items } };
		}

		/// <summary>
		/// Takes num of an item from the player (notEnough when there are fewer); a used-up item stays
		/// with num 0 (the client's lists refresh their rows from the items they are sent).
		/// </summary>
		private static void TakeItem(Player player, int iId, int num, Error notEnough)
		{
			Item item = player.items.FirstOrDefault(i => i.iId == iId);
			if (item == null || item.num < num) { throw new ApiException(notEnough); }
			item.num -= num;
		}

		//==========================================================================================
		// Weapons
		//==========================================================================================

		/// <summary>
		/// DeckGetCompoWeaponDataSendParam (wId, level: the level after the enhance) -> the stats of
		/// that weapon at that level.
		/// </summary>
		[Url("ajax/deck/getcompoweapondata")]
		object GetCompoWeaponData(Call call)
		{
			Weapon master = Master.GetWeapon(call.Int("wId"));
			int level = call.Int("level");
			if (level < 1) { throw new ApiException(Error.Unknown); }
			return new Dictionary<string, object>
			{
				{ "compoWeapon", new Dictionary<string, object>
					{
						{ "wId", master.wId },
						{ "level", level },
						{ "atk", master.atk + ComposeAtk * (level - 1) },
						{ "def", master.def + ComposeDef * (level - 1) },
						{ "hit", master.hit + ComposeHit * (level - 1) },
						{ "agi", master.agi + ComposeAgi * (level - 1) },
					}
				},
			};
		}

		private Weapon OwnedWeapon(Player player, string uwId)
		{
			Weapon weapon = player.FindWeapon(uwId);
			if (weapon == null) { throw new ApiException(Error.ERR_DECK_EMPTY_WEAPON_ID); }
			return weapon;
		}

		private static void PayMoney(Player player, int money)
		{
			if (player.status.money < money) { throw new ApiException(Error.Unknown); }
			player.status.money -= money;
		}

		/// <summary>
		/// DeckCompoWeaponSendParam (uwId) -> money and the weapon one level up (for cMoney).
		/// </summary>
		[Url("ajax/deck/compoweapon")]
		object CompoWeapon(Call call)
		{
			Player player = call.Player;
			Weapon weapon = OwnedWeapon(player, call.Str("uwId"));
			if (weapon.level >= weapon.levelMax) { throw new ApiException(Error.Unknown); }
			PayMoney(player, weapon.cMoney);
			weapon.level++;
			weapon.atk += ComposeAtk;
			weapon.def += ComposeDef;
			weapon.hit += ComposeHit;
			weapon.agi += ComposeAgi;
			return new Dictionary<string, object> { { "money", player.status.money }, { "weapon", weapon } };
		}

		/// <summary>
		/// DeckEvolveWeaponSendParam (uwId) -> money and the weapon's next evolution (its evolve
		/// wId, level 1, stats a fifth up), for eMoney and its item cost; the weapon must be at its
		/// level max, and the last evolution (evolStep evolMax) evolves no more.
		/// </summary>
		[Url("ajax/deck/evolveweapon")]
		object EvolveWeapon(Call call)
		{
			Player player = call.Player;
			Weapon weapon = OwnedWeapon(player, call.Str("uwId"));
			if (weapon.evolve == 0 || weapon.level < weapon.levelMax) { throw new ApiException(Error.Unknown); }
			foreach (Item cost in weapon.itemCost)
			{
				Item item = player.items.FirstOrDefault(i => i.iId == cost.iId);
				if (item == null || item.num < cost.num) { throw new ApiException(Error.Unknown); }
			}
			PayMoney(player, weapon.eMoney);
			foreach (Item cost in weapon.itemCost)
			{
				TakeItem(player, cost.iId, cost.num, Error.Unknown);
			}
			weapon.wId = weapon.evolve;
			weapon.evolve = weapon.wId % 10 < weapon.evolMax ? weapon.wId + 1 : 0;
			weapon.name = weapon.evolveName;
			weapon.evolveName = weapon.name + "+";
			weapon.level = 1;
			weapon.atk = weapon.atk * 6 / 5;
			weapon.def = weapon.def * 6 / 5;
			weapon.hit = weapon.hit * 6 / 5;
			weapon.agi = weapon.agi * 6 / 5;
			return new Dictionary<string, object> { { "money", player.status.money }, { "weapon", weapon }, { "achievements", new List<object>() } };
		}

		/// <summary>
		/// DeckSellWeaponSendParam (uwid0..9, "-1" for none) -> the gold got, money and the
		/// weapons left; a weapon a unit holds is not sold (ERR_DECK_NOT_SELL_WEAPON).
		/// </summary>
		[Url("ajax/deck/sellweapon")]
		object SellWeapon(Call call)
		{
			Player player = call.Player;
			List<Weapon> sold = new List<Weapon>();
			for (int i = 0; i < 10; i++)
			{
				string uwid = call.Str("uwid" + i);
				if (uwid == "-1") { continue; }
				Weapon weapon = OwnedWeapon(player, uwid);
				if (player.decks.Any(d => d.units.Any(u => u.uwId == uwid))) { throw new ApiException(Error.ERR_DECK_NOT_SELL_WEAPON); }
				if (!sold.Contains(weapon)) { sold.Add(weapon); }
			}
			int sellMoney = sold.Sum(w => w.sMoney);
			foreach (Weapon weapon in sold)
			{
				player.weapons.Remove(weapon);
			}
			player.status.money += sellMoney;
			return new Dictionary<string, object> { { "sellMoney", sellMoney }, { "money", player.status.money }, { "weapons", player.weapons } };
		}

		//==========================================================================================
		// Soul board (skill tree)
		//==========================================================================================

		private sealed class SkillNode
		{
			public int no;
			public int prevNo;
			public int effectType;		// 1 HP, 2 SP, 3 ATK, 4 DEF, 5 HIT, 6 AGI
			public string effectTypeName;
			public int baseVal;
			public int posX;
			public int posZ;
			public int soul;
			public int crystalNum;
			public int runeNum;
		}

		/// <summary>
		/// The soul board every card has: a line of six nodes, each after the one before.
		/// </summary>
		private static readonly List<SkillNode> SkillTree = new List<SkillNode>
		{
			new SkillNode { no = 1, prevNo = 0, effectType = 1, effectTypeName = "HP", baseVal = 30, posX = 0, posZ = 0, soul = 10, crystalNum = 1, runeNum = 0 },
			new SkillNode { no = 2, prevNo = 1, effectType = 3, effectTypeName = "ATK", baseVal = 5, posX = 1, posZ = 0, soul = 20, crystalNum = 1, runeNum = 1 },
			new SkillNode { no = 3, prevNo = 2, effectType = 4, effectTypeName = "DEF", baseVal = 5, posX = 2, posZ = 0, soul = 30, crystalNum = 2, runeNum = 1 },
			new SkillNode { no = 4, prevNo = 3, effectType = 5, effectTypeName = "HIT", baseVal = 5, posX = 3, posZ = 0, soul = 40, crystalNum = 2, runeNum = 2 },
			new SkillNode { no = 5, prevNo = 4, effectType = 6, effectTypeName = "AGI", baseVal = 5, posX = 4, posZ = 0, soul = 50, crystalNum = 3, runeNum = 2 },
			new SkillNode { no = 6, prevNo = 5, effectType = 2, effectTypeName = "SP", baseVal = 20, posX = 5, posZ = 0, soul = 60, crystalNum = 3, runeNum = 3 },
		};

		/// <summary>
		/// SkillTreeListModel.Skill list of a card: learned (2) or learnable (1); the client asks
		/// for the node before it itself (learnStatus 0 locks a node for other reasons, which this
		/// board has none of).
		/// </summary>
		private static List<Dictionary<string, object>> SkillList(Card card)
		{
			return SkillTree.Select(node => new Dictionary<string, object>
			{
				{ "no", node.no },
				{ "prevNo", node.prevNo },
				{ "learnStatus", card.learnedSkills.Contains(node.no) ? 2 : 1 },
				{ "type", 1 },
				{ "typeName", "Status" },
				{ "effectType", node.effectType },
				{ "effectTypeName", node.effectTypeName },
				{ "baseVal", node.baseVal },
				{ "posX", node.posX },
				{ "posZ", node.posZ },
				{ "learnCost", new Dictionary<string, object>
					{
						{ "crystalNum", node.crystalNum },
						{ "soul", node.soul },
						{ "itemCost", node.runeNum > 0 ? new List<Item> { new Item { iId = 100520, num = node.runeNum, name = Master.GetItem(100520).name } } : new List<Item>() },
					}
				},
			}).ToList();
		}

		/// <summary>
		/// SkillTreeListSendParam (ucId) -> the card's soul board, detail and limit break cost.
		/// </summary>
		[Url("ajax/skilltree/list")]
		object SkillTreeList(Call call)
		{
			Card card = OwnedCard(call, call.Player, Error.ERR_SKILL_NOT_FOUND_CARD);
			return new Dictionary<string, object>
			{
				{ "skillTree", SkillList(card) },
				{ "cardDetail", CardDetail(card) },
				{ "exceedCost", ExceedCost(card) },
				{ "exceedAddParam", ExceedAddParam },
			};
		}

		/// <summary>
		/// SkillTreeLearnSkillSendParam (ucId, no, useCrystalFlag, nowCrystal): learns a node for
		/// its soul and runes, or (useCrystalFlag 1) for crystals; raises the card's stat.
		/// </summary>
		[Url("ajax/skilltree/learnskill")]
		object LearnSkill(Call call)
		{
			Player player = call.Player;
			Card card = OwnedCard(call, player, Error.ERR_SKILL_NOT_FOUND_CARD);
			int no = call.Int("no");
			SkillNode node = SkillTree.FirstOrDefault(n => n.no == no);
			if (node == null) { throw new ApiException(Error.ERR_SKILL_NOT_LEARN); }
			if (card.learnedSkills.Contains(no)) { throw new ApiException(Error.ERR_SKILL_LEARN_SKILL); }
			if (node.prevNo != 0 && !card.learnedSkills.Contains(node.prevNo)) { throw new ApiException(Error.ERR_SKILL_NOT_LEARN); }

			if (call.Int("useCrystalFlag") != 0)
			{
				SpendCrystal(call, player, node.crystalNum);
			}
			else
			{
				if (player.status.soul < node.soul) { throw new ApiException(Error.ERR_SKILL_NOT_ENOUGH_SOUL); }
				if (node.runeNum > 0) { TakeItem(player, 100520, node.runeNum, Error.ERR_SKILL_NOT_ENOUGH_ITEM); }
				player.status.soul -= node.soul;
			}
			card.learnedSkills.Add(no);
			switch (node.effectType)
			{
			case 1: card.addHp += node.baseVal; break;
			case 2: card.addSp += node.baseVal; break;
			case 3: card.addAtk += node.baseVal; break;
			case 4: card.addDef += node.baseVal; break;
			case 5: card.addHit += node.baseVal; break;
			case 6: card.addAgi += node.baseVal; break;
			}
			return new Dictionary<string, object>
			{
				{ "skillTree", SkillList(card) },
				{ "items", player.items },
				{ "cards", player.cards },
				{ "userStatus", player.status },
				{ "cardDetail", CardDetail(card) },
			};
		}
	}
}
