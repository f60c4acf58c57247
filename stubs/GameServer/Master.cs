/*
 * The server stand-in's master data: the few cards, weapons, items, worlds, areas, locations,
 * quests, gachas and shop entries the state is made of, and the plain numbers the answers use
 * (status of a new player, exp of a level, prices). Small on purpose: enough for every screen to
 * have something to show; other parts add to it in files of their own (partial class).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using App.Network;

namespace GameServer
{
	public static partial class Master
	{
		public const int DeckNum = 3;

		/// <summary>
		/// The hero card (PlayerModel.GetHeroUnit looks for it) and the starter party.
		/// </summary>
		public const int HeroCardId = 10100000;
		public static readonly int[] StarterCards = { HeroCardId, 10200000, 10500000 };
		public static readonly int[] StarterWeapons = { };

		public static T Clone<T>(T value)
		{
			return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, Api.JsonOptions), Api.JsonOptions);
		}

		//==========================================================================================
		// Player
		//==========================================================================================

		public static UserStatus NewStatus()
		{
			UserStatus status = new UserStatus();
			status.level = 1;
			status.expNext = ExpNext(1);
			status.crystal = 50;
			status.money = 5000;
			status.maxCost = 30;
			status.maxWeapon = 50;
			status.maxFollow = 20;
			status.canInviteCount = 5;
			status.bpName = BpNames[0];
			status.bpLevel = 1;
			status.bpNext = ExpNext(1);
			return status;
		}

		/// <summary>
		/// The classes of battle points (coop quests); a class ends at the bp a level's exp ends at.
		/// </summary>
		public static readonly string[] BpNames = { "Rookie", "Soldier", "Knight", "Captain", "General" };

		/// <summary>
		/// Adds bp to the status, raising the class while the bp reaches the next (up to the last).
		/// </summary>
		public static void AddBp(UserStatus status, int bp)
		{
			status.bp += bp;
			while (status.bp >= status.bpNext && status.bpLevel < BpNames.Length)
			{
				status.bpLevel++;
				status.bpPrev = status.bpNext;
				status.bpNext = ExpNext(status.bpLevel);
				status.bpName = BpNames[status.bpLevel - 1];
			}
		}

		/// <summary>
		/// Total exp at which a level ends (level * 100 more per level).
		/// </summary>
		public static int ExpNext(int level)
		{
			return 50 * level * (level + 1);
		}

		/// <summary>
		/// Adds exp to the status, raising the level while the exp reaches the next.
		/// </summary>
		public static void AddExp(UserStatus status, int exp)
		{
			status.exp += exp;
			while (status.exp >= status.expNext)
			{
				status.level++;
				status.expPrev = status.expNext;
				status.expNext = ExpNext(status.level);
				status.maxCost += 2;
			}
		}

		public static Town NewTown()
		{
			return new Town();
		}

		//==========================================================================================
		// Cards, weapons, items
		//==========================================================================================

		public static readonly Dictionary<int, Card> Cards = new List<Card>
		{
			NewCard(HeroCardId, "Hero", "Wanderer", 3, 5, 500, 100, 60, 40, 30, 30, 10000001),
			NewCard(10200000, "Brawler", "Iron Fist", 2, 4, 450, 80, 55, 35, 25, 35, 10000002),
			NewCard(10300000, "Axeman", "Woodcutter", 2, 4, 550, 70, 70, 45, 20, 15, 10000003),
			NewCard(10400000, "Lancer", "Guard", 3, 5, 480, 90, 58, 42, 32, 28, 10000004),
			NewCard(10500000, "Archer", "Hunter", 3, 5, 420, 100, 50, 30, 45, 40, 10000005),
			NewCard(10600000, "Mage", "Apprentice", 4, 6, 400, 150, 65, 25, 40, 30, 10000006),
		}.ToDictionary(c => c.cId);

		private static Card NewCard(int cId, string name, string preName, int rar, int cost, int hp, int sp, int atk, int def, int hit, int agi, int skillId)
		{
			return new Card
			{
				cId = cId, modelId = cId, name = name, preName = preName, rar = rar, cost = cost,
				hp = hp, sp = sp, atk = atk, def = def, hit = hit, agi = agi,
				desc = name + " of the party.",
				lsId = 1, lsName = "Courage", lsDesc = "Attack of the party up.",
				asId1 = skillId, asName1 = name + " Strike", asDesc1 = "A strong attack.", asSp1 = 30, asRange1 = 1.5f,
			};
		}

		public static Card GetCard(int cId)
		{
			Card card;
			if (!Cards.TryGetValue(cId, out card)) { throw new ApiException(Error.Unknown); }
			return card;
		}

		/// <summary>
		/// The default weapon of each weapon type (sword, glove, axe, spear, bow, rod), in that
		/// order (WeaponModel.GetDefaultWeapon picks by type - 1); the weapon type is the fifth
		/// digit from the right of wId, the evolution step the last.
		/// </summary>
		public static readonly int[] DefaultWeapons = { 1010001, 1020001, 1030001, 1040001, 1050001, 1060001 };

		public static readonly Dictionary<int, Weapon> Weapons = new List<Weapon>
		{
			NewWeapon(1010001, "Short Sword", 1, 10, 2, 2, 2),
			NewWeapon(1020001, "Leather Gloves", 1, 9, 3, 2, 3),
			NewWeapon(1030001, "Hand Axe", 1, 12, 2, 1, 1),
			NewWeapon(1040001, "Short Spear", 1, 10, 3, 2, 2),
			NewWeapon(1050001, "Short Bow", 1, 9, 1, 4, 3),
			NewWeapon(1060001, "Oak Rod", 1, 11, 1, 3, 2),
			NewWeapon(1010011, "Knight Sword", 3, 30, 8, 6, 5),
			NewWeapon(1050011, "Long Bow", 3, 28, 5, 10, 8),
			NewWeapon(1060011, "Crystal Rod", 4, 36, 5, 9, 6),
		}.ToDictionary(w => w.wId);

		private static Weapon NewWeapon(int wId, string name, int rar, int atk, int def, int hit, int agi)
		{
			return new Weapon
			{
				wId = wId, name = name, rar = rar, atk = atk, def = def, hit = hit, agi = agi,
				level = 1, levelMax = 10 + rar * 10, evolMax = 3, evolve = wId + 1,
				cMoney = 100 * rar, sMoney = 50 * rar, eMoney = 1000 * rar,
				evolveName = name + "+",
				itemCost = new List<Item> { new Item { iId = 100120, num = rar, name = "Rune of Power" } },
			};
		}

		/// <summary>
		/// The master weapon of wId; an evolved id (last digit above the base's) is its base's.
		/// </summary>
		public static Weapon GetWeapon(int wId)
		{
			Weapon weapon;
			if (Weapons.TryGetValue(wId, out weapon)) { return weapon; }
			if (Weapons.TryGetValue(wId - (wId % 10) + 1, out weapon)) { return weapon; }
			throw new ApiException(Error.Unknown);
		}

		// the client's own item ids: runes of a colour (UI_RuneList, 1001x0-1006x0, 20002x-20004x; the
		// runes of power, guard and skill: red, blue, rainbow), boosts among the other items (UI_OtherItemList)
		public const int BoostExpItemId = 300110;
		public const int BoostMoneyItemId = 300210;
		public const int BoostSoulItemId = 300310;
		public const int RedRuneItemId = 100110;

		public static readonly Dictionary<int, Item> Items = new List<Item>
		{
			new Item { iId = 100120, rar = 1, price = 100, name = "Rune of Power", text = "A rune that raises attack." },
			new Item { iId = 100520, rar = 1, price = 100, name = "Rune of Guard", text = "A rune that raises defense." },
			new Item { iId = 200020, rar = 2, price = 300, name = "Rune of Skill", text = "A rune that raises skill." },
			new Item { iId = BoostExpItemId, rar = 2, price = 0, name = "Exp Boost", text = "Exp of quests up for an hour." },
			new Item { iId = BoostMoneyItemId, rar = 2, price = 0, name = "Gold Boost", text = "Gold of quests up for an hour." },
			new Item { iId = BoostSoulItemId, rar = 2, price = 0, name = "Soul Boost", text = "Soul of quests up for an hour." },
			new Item { iId = RedRuneItemId, rar = 1, price = 50, name = "Red Rune", text = "A small rune of fire." },
		}.ToDictionary(i => i.iId);

		public static Item GetItem(int iId)
		{
			Item item;
			if (!Items.TryGetValue(iId, out item)) { throw new ApiException(Error.ERR_ITEM_EMPTY_ITEM_ID); }
			return item;
		}

		/// <summary>
		/// The boost type (QuestCompleteModel.BoostTypeIndex) an item gives, 0 when it is no boost.
		/// </summary>
		public static int BoostTypeOf(int iId)
		{
			switch (iId)
			{
			case BoostExpItemId: return 1;
			case BoostMoneyItemId: return 2;
			case BoostSoulItemId: return 3;
			}
			return 0;
		}

		/// <summary>
		/// Item shop: sId, the item and its price in crystals.
		/// </summary>
		public sealed class ShopEntry
		{
			public int sId;
			public int iId;
			public int crystal;
		}

		public static readonly List<ShopEntry> Shop = new List<ShopEntry>
		{
			new ShopEntry { sId = 1, iId = BoostExpItemId, crystal = 10 },
			new ShopEntry { sId = 2, iId = BoostMoneyItemId, crystal = 10 },
			new ShopEntry { sId = 3, iId = BoostSoulItemId, crystal = 10 },
			new ShopEntry { sId = 4, iId = RedRuneItemId, crystal = 5 },
		};

		/// <summary>
		/// Crystal packs of the store (the store itself is the phone's; purchases come back unpaid).
		/// </summary>
		public sealed class PurchaseEntry
		{
			public int price;
			public int priceIncludeTax;
			public string productId = string.Empty;
			public string name = string.Empty;
			public string iconImg = string.Empty;
			public int crystalNum;
		}

		public static readonly List<PurchaseEntry> PurchaseItems = new List<PurchaseEntry>
		{
			new PurchaseEntry { price = 120, priceIncludeTax = 129, productId = "crystal_001", name = "1 Crystal", iconImg = "icon_crystal_01", crystalNum = 1 },
			new PurchaseEntry { price = 960, priceIncludeTax = 1036, productId = "crystal_010", name = "10 Crystals", iconImg = "icon_crystal_02", crystalNum = 10 },
		};

		//==========================================================================================
		// Gacha
		//==========================================================================================

		public sealed class Gacha
		{
			public int id;			// GachaMaster.GACHA_INDEX: 2 one draw, 3 ten draws
			public int crystalNum;	// 一回の消費
			public int num;			// 排出数
			public string name = string.Empty;
			public List<int> lineup = new List<int>();
		}

		public static readonly List<Gacha> CardGachas = new List<Gacha>
		{
			new Gacha { id = 2, crystalNum = 5, num = 1, name = "Summon", lineup = { 10200000, 10300000, 10400000, 10500000, 10600000 } },
			new Gacha { id = 3, crystalNum = 50, num = 10, name = "Summon x10", lineup = { 10200000, 10300000, 10400000, 10500000, 10600000 } },
		};

		public static readonly List<Gacha> WeaponGachas = new List<Gacha>
		{
			new Gacha { id = 2, crystalNum = 5, num = 1, name = "Weapon Summon", lineup = { 1010011, 1050011, 1060011 } },
		};

		//==========================================================================================
		// Login bonus, serials
		//==========================================================================================

		/// <summary>
		/// The login bonus of each day of a 7-day round: present type and value.
		/// </summary>
		public static readonly List<Present> LoginBonus = new List<Present>
		{
			new Present { type = 2, val = "1000", name = "1000 Gold" },
			new Present { type = 8, val = "100120,1", name = "Rune of Power" },
			new Present { type = 2, val = "2000", name = "2000 Gold" },
			new Present { type = 8, val = "100520,1", name = "Rune of Guard" },
			new Present { type = 2, val = "3000", name = "3000 Gold" },
			new Present { type = 8, val = "200020,1", name = "Rune of Skill" },
			new Present { type = 5, val = "5", name = "5 Crystals" },
		};

		public sealed class Serial
		{
			public int id;
			public string name = string.Empty;
			public string code = string.Empty;
			public Present present;
		}

		public static readonly List<Serial> Serials = new List<Serial>
		{
			new Serial { id = 1, name = "Welcome campaign", code = "WELCOME2024", present = new Present { type = 8, val = "100120,1", name = "Rune of Power" } },
		};
	}
}
