/*
 * URLs of the town (city/*): the town's buildings (build, level up, finish, cancel, destroy, keep,
 * move, collect gold), carpenters, friends' towns, and the citizens (the player's cards: greet,
 * talk events, awakening). The rules come from the town master that the client reads,
 * Resources/Data/TownMaster.json (TownMasterModel.Param): what may be built at which player level
 * and how many, each level's gold, crystals, items, time, exp and production. A building's state
 * is BuiltBuildingModel.Status (0 Construct, 1 Built, 2 Storage, 3 Destroy); a construction (or a
 * clearing, Destroy) holds a carpenter until its time is up and stays in its state until the
 * player finishes it (city/complete), which gives the level's exp. Times go as TimeSpan texts:
 * buildRestTime the time left, spendTime the time gold has been piling up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using App.Network;

namespace GameServer
{
	public static partial class Master
	{
		public const string TownMasterFile = "Data/TownMaster.json";

		public sealed class TownMasterData
		{
			public int fieldXMax;
			public int fieldZMax;
			public int carpenterNumMax;
			public int skipCrystalPerSecond;
			public List<TownBuildable> cityBuildableMasterArr = new List<TownBuildable>();
			public List<TownBuilding> cityBuildingMasterArr = new List<TownBuilding>();
			public List<TownRegion> cityRegionMasterArr = new List<TownRegion>();
		}

		public sealed class TownBuildable
		{
			public int level;		// このプレイヤーレベルから
			public int bId;
			public int bLevel;		// 建物レベルの上限
			public int bNum;		// 建てられる数
		}

		public sealed class TownBuilding
		{
			public int bId;
			public string name = string.Empty;
			public int category;	// Refer.BuildingCategory: 5 障害物
			public int gridX;
			public int gridZ;
			public int move;
			public int keep;
			public List<TownBuildingLevel> cityBuildlingLevelMasterArr = new List<TownBuildingLevel>();
		}

		public sealed class TownBuildingLevel
		{
			public int bLevel;
			public string modelId = string.Empty;
			public int money;
			public int crystal;
			public int time;		// 秒
			public int exp;
			public int costUp;
			public int followUp;
			public int weaponUp;
			public float atkUp;
			public float defUp;
			public float hitUp;
			public float agiUp;
			public float addMoney;	// 1秒あたりの生産
			public int addMoneyMax;
			public List<Item> itemInfo = new List<Item>();
		}

		public sealed class TownRegion
		{
			public int id;
		}

		private static TownMasterData townMaster;

		/// <summary>
		/// The town master, read once from the client's resources: GAME_RESOURCES, else the first
		/// Resources folder holding it above the program or the current folder.
		/// </summary>
		public static TownMasterData Town
		{
			get
			{
				if (townMaster == null)
				{
					townMaster = JsonSerializer.Deserialize<TownMasterData>(File.ReadAllText(FindResource(TownMasterFile)), Api.JsonOptions);
				}
				return townMaster;
			}
		}

		private static string FindResource(string path)
		{
			string setting = Environment.GetEnvironmentVariable("GAME_RESOURCES");
			if (!string.IsNullOrEmpty(setting))
			{
				return Path.Combine(setting, path);
			}
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string file = Path.Combine(dir.FullName, "Resources", path);
					if (File.Exists(file)) { return file; }
				}
			}
			throw new FileNotFoundException("Resources/" + path + " not found; set GAME_RESOURCES");
		}

		public static TownBuilding GetTownBuilding(int bId)
		{
			TownBuilding building = Town.cityBuildingMasterArr.FirstOrDefault(b => b.bId == bId);
			if (building == null) { throw new ApiException(Error.Unknown); }
			return building;
		}

		public static TownBuildingLevel GetTownBuildingLevel(int bId, int bLevel)
		{
			TownBuildingLevel level = GetTownBuilding(bId).cityBuildlingLevelMasterArr.FirstOrDefault(l => l.bLevel == bLevel);
			if (level == null) { throw new ApiException(Error.Unknown); }
			return level;
		}

		/// <summary>
		/// What the player may build of bId at a player level (the buildable of the highest level
		/// not above it), null when nothing.
		/// </summary>
		public static TownBuildable GetTownBuildable(int bId, int playerLevel)
		{
			return Town.cityBuildableMasterArr.Where(b => b.bId == bId && b.level <= playerLevel).OrderBy(b => b.level).LastOrDefault();
		}

		public const int CityBasesId = 0;
		public const int ObstacleCategory = 5;

		/// <summary>
		/// A new town: its Town Hall (bId 0) and a heap of rubble to clear, at these places.
		/// </summary>
		public static readonly int[][] StartBuildings =
		{
			new[] { CityBasesId, 17, 21 },
			new[] { 23, 23, 17 },
		};

		/// <summary>
		/// The weapon types of AddParameter's boosts in the order of the laboratories and training
		/// grounds (Building.Type 6-11 and 12-17).
		/// </summary>
		public static readonly string[] BoostWeaponTypes = { "sword", "glove", "spear", "axe", "bow", "rod" };

		public const int GreetLove = 20;
		public const int TalkEventNum = 5;		// talkEventName0-4 (5 は覚醒後)
	}

	public sealed partial class Api
	{
		private const int BuildingConstruct = 0;
		private const int BuildingBuilt = 1;
		private const int BuildingStorage = 2;
		private const int BuildingDestroy = 3;

		private static string TimeText(TimeSpan time)
		{
			// whole seconds, rounded up: the client's clock must not finish before the server's
			return TimeSpan.FromSeconds(Math.Max(0, Math.Ceiling(time.TotalSeconds))).ToString();
		}

		/// <summary>
		/// Gives a town its start buildings the first time it is read.
		/// </summary>
		private void EnsureTown(Player player)
		{
			if (player.town.userCityBuildingArr.Any(b => b.bId == Master.CityBasesId)) { return; }
			foreach (int[] start in Master.StartBuildings)
			{
				player.town.userCityBuildingArr.Add(new Building { ubId = State.NewNumber(), bId = start[0], bLevel = 1, posX = start[1], posZ = start[2], status = BuildingBuilt, collectedAt = State.Now() });
			}
		}

		/// <summary>
		/// Refreshes a building's times: the time left of a construction or clearing, the time
		/// gold has been piling up in a built one.
		/// </summary>
		private void UpdateBuilding(Building building)
		{
			DateTime now = State.Now();
			bool working = building.status == BuildingConstruct || building.status == BuildingDestroy;
			building.buildRestTime = TimeText(working ? building.completeAt - now : TimeSpan.Zero);
			building.spendTime = TimeText(building.status == BuildingBuilt ? now - building.collectedAt : TimeSpan.Zero);
		}

		private static bool IsWorking(Building building, DateTime now)
		{
			return (building.status == BuildingConstruct || building.status == BuildingDestroy) && building.completeAt > now;
		}

		/// <summary>
		/// TownModel.Param of a player's town; the player's cards walk in it as citizens.
		/// </summary>
		private Dictionary<string, object> TownInfo(Player player)
		{
			EnsureTown(player);
			foreach (Building building in player.town.userCityBuildingArr)
			{
				UpdateBuilding(building);
			}
			foreach (Card card in player.cards.Where(c => !player.town.walkCardArr.Any(w => w.ucId == c.ucId)))
			{
				player.town.walkCardArr.Add(new WalkCard { ucId = card.ucId, costs = { new EvoluCost { iId = 200020, name = Master.GetItem(200020).name, num = 1 } } });
			}
			player.town.walkCardArr.RemoveAll(w => player.FindCard(w.ucId) == null);
			foreach (Card card in player.cards)
			{
				SetupTalkEvents(card);
			}
			return new Dictionary<string, object>
			{
				{ "carpenterNum", player.town.carpenterNum },
				{ "crystalForCarpenter", player.town.crystalForCarpenter },
				{ "regionId", player.town.regionId },
				{ "levelUpFlaga", player.town.levelUpFlaga },
				{ "userCityBuildingArr", player.town.userCityBuildingArr },
				{ "walkCardArr", player.town.walkCardArr },
			};
		}

		private Building OwnedBuilding(Call call, Player player)
		{
			EnsureTown(player);
			int ubId = call.Int("ubId");
			Building building = player.town.userCityBuildingArr.FirstOrDefault(b => b.ubId == ubId);
			if (building == null) { throw new ApiException(Error.Unknown); }
			UpdateBuilding(building);
			return building;
		}

		/// <summary>
		/// Unknown when a building of bId at (posX, posZ) would overlap another on the field.
		/// </summary>
		private static void CheckPlace(Player player, Building self, int bId, int posX, int posZ)
		{
			Master.TownBuilding data = Master.GetTownBuilding(bId);
			foreach (Building other in player.town.userCityBuildingArr)
			{
				if (other == self || other.status == BuildingStorage) { continue; }
				Master.TownBuilding otherData = Master.GetTownBuilding(other.bId);
				if (posX < other.posX + otherData.gridX && other.posX < posX + data.gridX &&
					posZ < other.posZ + otherData.gridZ && other.posZ < posZ + data.gridZ)
				{
					throw new ApiException(Error.Unknown);
				}
			}
		}

		/// <summary>
		/// Unknown when the player may not have one more of bId, or its level, at their level.
		/// </summary>
		private static void CheckBuildable(Player player, int bId, int bLevel, bool isNew)
		{
			Master.TownBuildable buildable = Master.GetTownBuildable(bId, player.status.level);
			if (buildable == null || buildable.bLevel < bLevel) { throw new ApiException(Error.Unknown); }
			if (isNew && player.town.userCityBuildingArr.Count(b => b.bId == bId) >= buildable.bNum) { throw new ApiException(Error.Unknown); }
		}

		/// <summary>
		/// Unknown when every carpenter works.
		/// </summary>
		private void CheckCarpenter(Player player)
		{
			DateTime now = State.Now();
			if (player.town.userCityBuildingArr.Count(b => IsWorking(b, now)) >= player.town.carpenterNum)
			{
				throw new ApiException(Error.Unknown);
			}
		}

		/// <summary>
		/// Pays a level's gold and items (Unknown when short of them).
		/// </summary>
		private static void PayBuildingLevel(Player player, Master.TownBuildingLevel level)
		{
			if (player.status.money < level.money) { throw new ApiException(Error.Unknown); }
			foreach (Item cost in level.itemInfo)
			{
				Item item = player.items.FirstOrDefault(i => i.iId == cost.iId);
				if (item == null || item.num < cost.num) { throw new ApiException(Error.Unknown); }
			}
			PayMoney(player, level.money);
			foreach (Item cost in level.itemInfo)
			{
				TakeItem(player, cost.iId, cost.num, Error.Unknown);
			}
		}

		private void StartWork(Building building, int status, Master.TownBuildingLevel level)
		{
			building.status = status;
			building.completeAt = State.Now().AddSeconds(level.time);
			UpdateBuilding(building);
		}

		/// <summary>
		/// The player's boosts from the buildings on the field: cost, weapon and follow maximum
		/// and the laboratories' and training grounds' weapon-type stats (UserStatusModel.AddParameter).
		/// </summary>
		private static Dictionary<string, object> TownAddParameter(Player player)
		{
			Dictionary<string, float> stats = new Dictionary<string, float>();
			player.addParameter.costUp = 0;
			player.addParameter.followUp = 0;
			player.addParameter.weaponUp = 0;
			foreach (Building building in player.town.userCityBuildingArr.Where(b => b.status == BuildingBuilt || (b.status == BuildingConstruct && b.bLevel > 1)))
			{
				// レベルアップ中の建物は前のレベルの効果
				int bLevel = (building.status == BuildingBuilt) ? building.bLevel : building.bLevel - 1;
				Master.TownBuildingLevel level = Master.GetTownBuildingLevel(building.bId, bLevel);
				player.addParameter.costUp += level.costUp;
				player.addParameter.followUp += level.followUp;
				player.addParameter.weaponUp += level.weaponUp;
				if (6 <= building.bId && building.bId <= 17)
				{
					string type = Master.BoostWeaponTypes[(building.bId - 6) % 6];
					AddStat(stats, type + "AtkUp", level.atkUp);
					AddStat(stats, type + "DefUp", level.defUp);
					AddStat(stats, type + "HitUp", level.hitUp);
					AddStat(stats, type + "AgiUp", level.agiUp);
				}
			}
			Dictionary<string, object> param = new Dictionary<string, object>
			{
				{ "costUp", player.addParameter.costUp },
				{ "weaponUp", player.addParameter.weaponUp },
				{ "followUp", player.addParameter.followUp },
				{ "addTotalMoneyMax", player.addParameter.addTotalMoneyMax },
			};
			foreach (KeyValuePair<string, float> stat in stats)
			{
				param[stat.Key] = stat.Value;
			}
			return param;
		}

		private static void AddStat(Dictionary<string, float> stats, string name, float value)
		{
			float now;
			stats.TryGetValue(name, out now);
			stats[name] = now + value;
		}

		private Dictionary<string, object> BuiltBuilding(Player player, Building building)
		{
			return new Dictionary<string, object>
			{
				{ "ubId", building.ubId }, { "bId", building.bId }, { "bLevel", building.bLevel },
				{ "posX", building.posX }, { "posZ", building.posZ }, { "status", building.status },
				{ "buildRestTime", building.buildRestTime }, { "spendTime", building.spendTime },
				{ "userStatus", player.status },
				{ "items", player.items },
				{ "achievements", new List<object>() },
			};
		}

		/// <summary>
		/// The town's own info; each visit lets the player greet every citizen once more.
		/// </summary>
		[Url("ajax/city/info")]
		object CityInfo(Call call)
		{
			Player player = call.Player;
			foreach (WalkCard walk in player.town.walkCardArr)
			{
				walk.greetFlag = 0;
			}
			return TownInfo(player);
		}

		/// <summary>
		/// RequestFriendTown (friendUserId) -> that player's town.
		/// </summary>
		[Url("ajax/city/friendinfo")]
		object CityFriendInfo(Call call)
		{
			Player player = call.Player;
			Player other = State.FindByUserId(call.Int("friendUserId"));
			if (other == null) { throw new ApiException(Error.Unknown); }
			return TownInfo(other);
		}

		/// <summary>
		/// RequestBuiltBuilding (bId, posX, posZ) -> the new building, under construction.
		/// </summary>
		[Url("ajax/city/build")]
		object CityBuild(Call call)
		{
			Player player = call.Player;
			EnsureTown(player);
			int bId = call.Int("bId");
			Master.TownBuildingLevel level = Master.GetTownBuildingLevel(bId, 1);
			if (level.crystal > 0) { throw new ApiException(Error.Unknown); }
			CheckBuildable(player, bId, 1, true);
			CheckPlace(player, null, bId, call.Int("posX"), call.Int("posZ"));
			CheckCarpenter(player);
			PayBuildingLevel(player, level);
			Building building = new Building { ubId = State.NewNumber(), bId = bId, bLevel = 1, posX = call.Int("posX"), posZ = call.Int("posZ") };
			StartWork(building, BuildingConstruct, level);
			player.town.userCityBuildingArr.Add(building);
			return BuiltBuilding(player, building);
		}

		/// <summary>
		/// RequestBuildComplete (bId, posX, posZ, nowCrystal) -> a building of crystals, up at
		/// once (the player finishes it with city/complete).
		/// </summary>
		[Url("ajax/city/buildbycrystal")]
		object CityBuildByCrystal(Call call)
		{
			Player player = call.Player;
			EnsureTown(player);
			int bId = call.Int("bId");
			Master.TownBuildingLevel level = Master.GetTownBuildingLevel(bId, 1);
			if (level.crystal <= 0) { throw new ApiException(Error.Unknown); }
			CheckBuildable(player, bId, 1, true);
			CheckPlace(player, null, bId, call.Int("posX"), call.Int("posZ"));
			Error code = SpendCrystal(call, player, level.crystal);
			Building building = new Building { ubId = State.NewNumber(), bId = bId, bLevel = 1, posX = call.Int("posX"), posZ = call.Int("posZ"), status = BuildingConstruct, completeAt = State.Now() };
			UpdateBuilding(building);
			player.town.userCityBuildingArr.Add(building);
			return Answer(code, new Dictionary<string, object> { { "userCityBuilding", building }, { "crystal", player.status.crystal } });
		}

		/// <summary>
		/// RequestLevelupBuilding (ubId) -> the building, levelling up (its next level's gold,
		/// items and time).
		/// </summary>
		[Url("ajax/city/levelup")]
		object CityLevelup(Call call)
		{
			Player player = call.Player;
			Building building = OwnedBuilding(call, player);
			if (building.status != BuildingBuilt) { throw new ApiException(Error.Unknown); }
			Master.TownBuildingLevel level = Master.GetTownBuildingLevel(building.bId, building.bLevel + 1);
			if (level.crystal > 0) { throw new ApiException(Error.Unknown); }
			CheckBuildable(player, building.bId, level.bLevel, false);
			CheckCarpenter(player);
			PayBuildingLevel(player, level);
			building.bLevel = level.bLevel;
			StartWork(building, BuildingConstruct, level);
			return BuiltBuilding(player, building);
		}

		/// <summary>
		/// RequestLevelupComplete (ubId, nowCrystal) -> the building a level up at once, for the
		/// next level's crystals (the player finishes it with city/complete).
		/// </summary>
		[Url("ajax/city/levelupbycrystal")]
		object CityLevelupByCrystal(Call call)
		{
			Player player = call.Player;
			Building building = OwnedBuilding(call, player);
			if (building.status != BuildingBuilt) { throw new ApiException(Error.Unknown); }
			Master.TownBuildingLevel level = Master.GetTownBuildingLevel(building.bId, building.bLevel + 1);
			if (level.crystal <= 0) { throw new ApiException(Error.Unknown); }
			CheckBuildable(player, building.bId, level.bLevel, false);
			Error code = SpendCrystal(call, player, level.crystal);
			building.bLevel = level.bLevel;
			building.status = BuildingConstruct;
			building.completeAt = State.Now();
			UpdateBuilding(building);
			return Answer(code, new Dictionary<string, object> { { "userCityBuilding", building }, { "crystal", player.status.crystal } });
		}

		/// <summary>
		/// RequestCompleteBuilding (ubId, bUseCrystal, nowCrystal): finishes a construction or a
		/// clearing whose time is up, or (bUseCrystal 1) at once for a crystal per
		/// skipCrystalPerSecond seconds left; gives the level's exp (a player level up opens
		/// buildings: openBuildList), a cleared obstacle goes, a Town Hall level opens its region.
		/// </summary>
		[Url("ajax/city/complete")]
		object CityComplete(Call call)
		{
			Player player = call.Player;
			Building building = OwnedBuilding(call, player);
			if (building.status != BuildingConstruct && building.status != BuildingDestroy) { throw new ApiException(Error.Unknown); }
			Error code = Error.None;
			DateTime now = State.Now();
			if (building.completeAt > now)
			{
				if (call.Int("bUseCrystal") == 0) { throw new ApiException(Error.Unknown); }
				int crystal = (int)Math.Ceiling((building.completeAt - now).TotalSeconds / Math.Max(1, Master.Town.skipCrystalPerSecond));
				code = SpendCrystal(call, player, crystal);
			}
			Master.TownBuildingLevel level = Master.GetTownBuildingLevel(building.bId, building.bLevel);
			if (building.status == BuildingDestroy)
			{
				player.town.userCityBuildingArr.Remove(building);
			}
			else
			{
				building.status = BuildingBuilt;
				building.collectedAt = now;
			}
			building.completeAt = now;
			UpdateBuilding(building);
			if (building.bId == Master.CityBasesId)
			{
				player.town.regionId = Math.Max(player.town.regionId, Math.Min(building.bLevel, Master.Town.cityRegionMasterArr.Max(r => r.id)));
			}

			int expPrev = player.status.exp;
			int oldLevel = player.status.level;
			Master.AddExp(player.status, level.exp);
			return Answer(code, new Dictionary<string, object>
			{
				{ "expPrev", expPrev },
				{ "expNext", player.status.exp },
				{ "regionId", player.town.regionId },
				{ "addMoney", 0 },
				{ "crystal", player.status.crystal },
				{ "userStatus", player.status },
				{ "addParameter", TownAddParameter(player) },
				{ "openBuildList", OpenBuildings(oldLevel, player.status.level) },
			});
		}

		/// <summary>
		/// BuildingCompleteModel.OpenBuilding of each building whose level or number the player
		/// level up from oldLevel to newLevel raised (before null: new in the shop).
		/// </summary>
		private static List<Dictionary<string, object>> OpenBuildings(int oldLevel, int newLevel)
		{
			List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
			if (oldLevel == newLevel) { return list; }
			foreach (int bId in Master.Town.cityBuildableMasterArr.Where(b => oldLevel < b.level && b.level <= newLevel).Select(b => b.bId).Distinct())
			{
				Master.TownBuildable before = Master.GetTownBuildable(bId, oldLevel);
				Master.TownBuildable after = Master.GetTownBuildable(bId, newLevel);
				list.Add(new Dictionary<string, object>
				{
					{ "bId", bId },
					{ "name", Master.GetTownBuilding(bId).name },
					{ "before", (before == null) ? null : OpenBuildingItem(before) },
					{ "after", OpenBuildingItem(after) },
				});
			}
			return list;
		}

		private static Dictionary<string, object> OpenBuildingItem(Master.TownBuildable buildable)
		{
			return new Dictionary<string, object>
			{
				{ "modelId", Master.GetTownBuildingLevel(buildable.bId, buildable.bLevel).modelId },
				{ "level", buildable.bLevel },
				{ "num", buildable.bNum },
			};
		}

		/// <summary>
		/// RequestCancel (ubId): stops a construction or clearing; its gold comes back (addMoney),
		/// a new building goes, a levelling one keeps its level before, an obstacle stays.
		/// </summary>
		[Url("ajax/city/cancel")]
		object CityCancel(Call call)
		{
			Player player = call.Player;
			Building building = OwnedBuilding(call, player);
			if (building.status != BuildingConstruct && building.status != BuildingDestroy) { throw new ApiException(Error.Unknown); }
			int refund = Master.GetTownBuildingLevel(building.bId, building.bLevel).money;
			player.status.money += refund;
			if (building.status == BuildingConstruct && building.bLevel <= 1)
			{
				player.town.userCityBuildingArr.Remove(building);
			}
			else
			{
				if (building.status == BuildingConstruct)
				{
					building.bLevel--;
				}
				building.status = BuildingBuilt;
				building.collectedAt = State.Now();
				UpdateBuilding(building);
			}
			return new Dictionary<string, object> { { "userStatus", player.status }, { "addMoney", refund } };
		}

		/// <summary>
		/// RequestDestroyBuilding (ubId): a carpenter starts clearing an obstacle, for its gold
		/// -> the obstacle, status Destroy; city/complete takes it away.
		/// </summary>
		[Url("ajax/city/destroy")]
		object CityDestroy(Call call)
		{
			Player player = call.Player;
			Building building = OwnedBuilding(call, player);
			if (building.status != BuildingBuilt || Master.GetTownBuilding(building.bId).category != Master.ObstacleCategory) { throw new ApiException(Error.Unknown); }
			Master.TownBuildingLevel level = Master.GetTownBuildingLevel(building.bId, building.bLevel);
			CheckCarpenter(player);
			PayBuildingLevel(player, level);
			StartWork(building, BuildingDestroy, level);
			return BuiltBuilding(player, building);
		}

		/// <summary>
		/// RequestStorageBuilding (ubId): puts a built building that may be kept into storage.
		/// </summary>
		[Url("ajax/city/keep")]
		object CityKeep(Call call)
		{
			Player player = call.Player;
			Building building = OwnedBuilding(call, player);
			if (building.status != BuildingBuilt || Master.GetTownBuilding(building.bId).keep == 0) { throw new ApiException(Error.Unknown); }
			building.status = BuildingStorage;
			UpdateBuilding(building);
			return new Dictionary<string, object> { { "userStatus", player.status }, { "addParameter", TownAddParameter(player) } };
		}

		/// <summary>
		/// RequestMoveBuilding (ubId, posX, posZ): moves a building that may be moved (a stored
		/// one comes back, its gold piling up from nothing).
		/// </summary>
		[Url("ajax/city/move")]
		object CityMove(Call call)
		{
			Player player = call.Player;
			Building building = OwnedBuilding(call, player);
			if ((building.status != BuildingBuilt && building.status != BuildingStorage) || Master.GetTownBuilding(building.bId).move == 0) { throw new ApiException(Error.Unknown); }
			CheckPlace(player, building, building.bId, call.Int("posX"), call.Int("posZ"));
			building.posX = call.Int("posX");
			building.posZ = call.Int("posZ");
			if (building.status == BuildingStorage)
			{
				building.status = BuildingBuilt;
				building.collectedAt = State.Now();
			}
			UpdateBuilding(building);
			return new Dictionary<string, object> { { "userStatus", player.status }, { "addParameter", TownAddParameter(player) } };
		}

		/// <summary>
		/// TownGetGoldModel.RequestGetGold (ubId): collects the gold a built building dug since
		/// the last collection (its level's addMoney a second, up to addMoneyMax).
		/// </summary>
		[Url("ajax/city/money")]
		object CityMoney(Call call)
		{
			Player player = call.Player;
			Building building = OwnedBuilding(call, player);
			if (building.status != BuildingBuilt) { throw new ApiException(Error.Unknown); }
			Master.TownBuildingLevel level = Master.GetTownBuildingLevel(building.bId, building.bLevel);
			if (level.addMoney <= 0 || level.addMoneyMax <= 0) { throw new ApiException(Error.Unknown); }
			DateTime now = State.Now();
			int addMoney = Math.Min(level.addMoneyMax, (int)Math.Floor((now - building.collectedAt).TotalSeconds * level.addMoney));
			building.collectedAt = now;
			UpdateBuilding(building);
			player.status.money += addMoney;
			return new Dictionary<string, object> { { "userStatus", player.status }, { "addMoney", addMoney } };
		}

		/// <summary>
		/// RequestAddCarpenter (nowCarpenterNum, nowCrystal): one more carpenter (up to the
		/// master's carpenterNumMax) for crystals; the next costs 100 more.
		/// </summary>
		[Url("ajax/city/carpenter")]
		object CityCarpenter(Call call)
		{
			Player player = call.Player;
			if (call.Int("nowCarpenterNum") != player.town.carpenterNum || player.town.carpenterNum >= Master.Town.carpenterNumMax) { throw new ApiException(Error.Unknown); }
			Error code = SpendCrystal(call, player, player.town.crystalForCarpenter);
			player.town.carpenterNum++;
			player.town.crystalForCarpenter += 100;
			return Answer(code, new Dictionary<string, object>
			{
				{ "carpenterNum", player.town.carpenterNum },
				{ "crystal", player.status.crystal },
				{ "crystalForCarpenter", player.town.crystalForCarpenter },
			});
		}

		//==========================================================================================
		// Citizens
		//==========================================================================================

		private WalkCard WalkCardOf(Player player, Card card)
		{
			TownInfo(player);
			return player.town.walkCardArr.First(w => w.ucId == card.ucId);
		}

		/// <summary>
		/// A card's talk events: five (0-4) that open one by one as its affection grows (event k
		/// at (k + 1) / 6 of loveMax), and the sixth (5) that the awakening plays.
		/// </summary>
		private static void SetupTalkEvents(Card card)
		{
			if (string.IsNullOrEmpty(card.talkEventName0))
			{
				card.addLove = Master.GreetLove;
				card.talkEventName0 = TalkEventName(card, 0);
				card.talkEventName1 = TalkEventName(card, 1);
				card.talkEventName2 = TalkEventName(card, 2);
				card.talkEventName3 = TalkEventName(card, 3);
				card.talkEventName4 = TalkEventName(card, 4);
				card.talkEventName5 = TalkEventName(card, 5);
			}
			int[] statuses = TalkStatuses(card);
			for (int k = 0; k < Master.TalkEventNum; k++)
			{
				if (statuses[k] == 0 && card.love * 6 >= (k + 1) * card.loveMax)
				{
					statuses[k] = 1;
				}
			}
			SetTalkStatuses(card, statuses);
		}

		private static string TalkEventName(Card card, int k)
		{
			return "talk_town_" + card.cId.ToString("00000000") + "_" + k;
		}

		private static int[] TalkStatuses(Card card)
		{
			return new[] { card.talkEventName0Status, card.talkEventName1Status, card.talkEventName2Status, card.talkEventName3Status, card.talkEventName4Status, card.talkEventName5Status };
		}

		private static void SetTalkStatuses(Card card, int[] s)
		{
			card.talkEventName0Status = s[0];
			card.talkEventName1Status = s[1];
			card.talkEventName2Status = s[2];
			card.talkEventName3Status = s[3];
			card.talkEventName4Status = s[4];
			card.talkEventName5Status = s[5];
		}

		/// <summary>
		/// RequestGreet (ucId): greets a citizen, once a visit (until the next talk): its
		/// affection grows by addLove and may open talk events.
		/// </summary>
		[Url("ajax/city/greet")]
		object CityGreet(Call call)
		{
			Player player = call.Player;
			Card card = OwnedCard(call, player, Error.Unknown);
			WalkCard walk = WalkCardOf(player, card);
			if (walk.greetFlag == 0)
			{
				walk.greetFlag = 1;
				card.love = Math.Min(card.loveMax, card.love + card.addLove);
				SetupTalkEvents(card);
			}
			return new Dictionary<string, object> { { "card", card }, { "achievements", new List<object>() } };
		}

		/// <summary>
		/// RequestTalkEventEnd (ucId): the citizen's first open talk event is seen (Unknown when
		/// none is open); the citizen may be greeted again.
		/// </summary>
		[Url("ajax/city/endtalkevent")]
		object CityEndTalkEvent(Call call)
		{
			Player player = call.Player;
			Card card = OwnedCard(call, player, Error.Unknown);
			WalkCard walk = WalkCardOf(player, card);
			int[] statuses = TalkStatuses(card);
			int k = Array.IndexOf(statuses, 1, 0, Master.TalkEventNum);
			if (k < 0) { throw new ApiException(Error.Unknown); }
			statuses[k] = 2;
			SetTalkStatuses(card, statuses);
			card.eventStep++;
			walk.greetFlag = 0;
			return new Dictionary<string, object> { { "card", card }, { "achievements", new List<object>() } };
		}

		/// <summary>
		/// RequestAwake (ucId): awakens a citizen whose affection is full and whose talk events
		/// are all seen, for its costs (items) -> the card (its last talk event seen, as the
		/// awakening plays it), the items and the citizen.
		/// </summary>
		[Url("ajax/city/evolution")]
		object CityEvolution(Call call)
		{
			Player player = call.Player;
			Card card = OwnedCard(call, player, Error.Unknown);
			WalkCard walk = WalkCardOf(player, card);
			int[] statuses = TalkStatuses(card);
			if (card.awakeFlag != 0 || card.love < card.loveMax || statuses.Take(Master.TalkEventNum).Any(s => s != 2)) { throw new ApiException(Error.Unknown); }
			foreach (EvoluCost cost in walk.costs)
			{
				Item item = player.items.FirstOrDefault(i => i.iId == cost.iId);
				if (item == null || item.num < cost.num) { throw new ApiException(Error.Unknown); }
			}
			foreach (EvoluCost cost in walk.costs)
			{
				TakeItem(player, cost.iId, cost.num, Error.Unknown);
			}
			card.awakeFlag = 1;
			card.evolveStep++;
			card.talkEventName5Status = 2;
			walk.evolevFlag = true;
			return new Dictionary<string, object> { { "card", card }, { "items", player.items }, { "walkCard", walk } };
		}
	}
}
