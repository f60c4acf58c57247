/*
 * Master data of the quests: one world of two areas, their locations and quests, the dream
 * (first) quest, the NPC helper, and what a generated quest holds (stages on map ids, enemies,
 * monsters, action skills, attacks) in the shape of QuestGenerateModel. The map ids name the stage
 * data the client loads from its assets (AssetModel.StageData).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;

namespace GameServer
{
	public static partial class Master
	{
		public sealed class WorldMaster
		{
			public int id;
			public string name = string.Empty;
		}

		public sealed class AreaMaster
		{
			public int areaId;
			public int worldId;
			public string name = string.Empty;
		}

		/// <summary>
		/// As LocationModel.Param reads it.
		/// </summary>
		public sealed class LocationMaster
		{
			public int locationId;
			public int areaId;
			public string name = string.Empty;
			public float posX;
			public float posY;
			public int prevLocationId;
			public string bgImg = string.Empty;
			public string iconName = string.Empty;
			public int secretFlag;
			public int lockBpLv;
			public string lockBpName = string.Empty;
		}

		public sealed class QuestMaster
		{
			public int questId;
			public int locationId;
			public string name = string.Empty;		// "location-number": the area screen reads the location's code from it
			public int requiredStamina = 5;
			public string clearRequirement = "Defeat all enemies";
			public string beforeTalkEventNameTitle = string.Empty;
			public string beforeTalkEventName = string.Empty;
			public string afterTalkEventNameTitle = string.Empty;
			public string afterTalkEventName = string.Empty;
			public int exp = 50;
			public int money = 300;
			public int soul = 10;
			public int scenarioFlag;				// 1: a scenario (the hero can't fall; a stage event ends it)
			public List<StageMaster> stages = new List<StageMaster>();

			public List<int> MapIds
			{
				get { return stages.Select(s => s.mapId).ToList(); }
			}
		}

		/// <summary>
		/// A stage as QuestGenerateModel.Stage reads it (the lists the master leaves out stay empty).
		/// </summary>
		public sealed class StageMaster
		{
			public int stageId;
			public int mapId;
			public int routeId;
			public string ev;						// the stage event graph (AISystem/StageEvent/<ev>), if any
			public List<EnemyParamMaster> stageEnemyParams = new List<EnemyParamMaster>();
			public List<EnemyMaster> stageEnemies = new List<EnemyMaster>();
			public List<WarpMaster> stageWarps = new List<WarpMaster>();
			public List<TreasureMaster> stageTreasures = new List<TreasureMaster>();
			public List<PlacementMaster> stageObjects = new List<PlacementMaster>();
			public List<DoorMaster> stageDoors = new List<DoorMaster>();
		}

		/// <summary>
		/// A warp box of the map (spawnId = its box id) and where it leads: a stage of the quest
		/// (coming out of box moveId there, -1: the player start) or, to no stage, the goal.
		/// </summary>
		public sealed class WarpMaster
		{
			public int id;
			public int mapId;
			public int spawnId;
			public int warpStageId;
			public int moveId = -1;
		}

		/// <summary>
		/// A treasure box on the map's spawn point (spawnId) and what it holds (dropId: the client's
		/// Refer.ItemType, 8 = an item).
		/// </summary>
		public sealed class TreasureMaster
		{
			public int id;
			public int mapId;
			public int spawnId;
			public int dropId;
			public int dropNum;
			public int itemId;
			public int rarity;
		}

		/// <summary>
		/// The quest's data of the map's placement objects of one object id (spawnId): hp, attack,
		/// target (0 none, 1 defend, 2 neutral) and drops.
		/// </summary>
		public sealed class PlacementMaster
		{
			public int id;
			public int spawnId;
			public string name = string.Empty;
			public int hp;
			public int atk;
			public int dropId;
			public int dropNum;
			public int itemId;
			public int target;
		}

		/// <summary>
		/// When the map's door (spawnId = its door id) opens and closes: open0 2 = when the switches of
		/// object id open0_val1 are on (open0_val2 of them, -1: all), close0 4 = when they are off.
		/// </summary>
		public sealed class DoorMaster
		{
			public int spawnId;
			public string name = string.Empty;
			public int open0;
			public int open0_val1;
			public int open0_val2;
			public int close0;
			public int close0_val1;
			public int close0_val2;
		}

		public sealed class EnemyParamMaster
		{
			public int smonId;
			public int monsterId;
			public int strongFlag;
			public int hp;
			public int atk;
			public int def;
			public int hit;
			public int agi;
			public int exp;
			public int gold;
			public int aether;
			public int ai;
			public float range = 1.5f;
			public float scale = 1f;
			public int level = 1;
			public int weaponId;
		}

		public sealed class EnemyMaster
		{
			public int id;
			public int spawnId;
			public int group;
			public int smonId;
			public int dropId;
			public int dropNum;
			public int cardId;
			public int cardNum;
			public int weaponId;
			public int ornamentId;
			public int itemId;
			public int appear;
			public int boss;
		}

		public sealed class MonsterMaster
		{
			public int id;
			public string name = string.Empty;
			public int modelId;
			public float range = 1.5f;
			public float angle = 60f;
			public float speed = 2f;
			public float height = 1f;
		}

		public sealed class ActionSkillMaster
		{
			public int skillId;
			public string name = string.Empty;
			public int sp;
			public float range = 1.5f;
			public int cancel;
			public int recast;
			public int hitFlg = 1;
			public int atkId1;
			public int category;
		}

		public sealed class AttackMaster
		{
			public int atkId;
			public string name = string.Empty;
			public string actId = string.Empty;
			public List<HitMaster> hits = new List<HitMaster>();
		}

		public sealed class HitMaster
		{
			public int orderId;
			public int knockBack;
			public int val = 100;
			public int target;		// Refer.AttackTarget: 0 all, 5 enemies
			public int type;		// Refer.ValueType: 0 val is the damage, 1 val is a percent of attack against defence
			public int elem;
			public int stat;		// Refer.AbnormalState (4 poison), its build-up and its strength (poison: HP a tick)
			public int statGain;
			public int statVal1;
		}

		public static readonly List<WorldMaster> Worlds = new List<WorldMaster>
		{
			new WorldMaster { id = 1, name = "First Island" },
		};

		public static readonly List<AreaMaster> Areas = new List<AreaMaster>
		{
			new AreaMaster { areaId = 1, worldId = 1, name = "Meadow" },
			new AreaMaster { areaId = 2, worldId = 1, name = "Forest" },
		};

		public static readonly List<LocationMaster> Locations = new List<LocationMaster>
		{
			new LocationMaster { locationId = 1, areaId = 1, name = "Village Road", posX = -100, posY = 0, bgImg = "a_bg_001", iconName = "icon_001" },
			new LocationMaster { locationId = 2, areaId = 1, name = "Old Bridge", posX = 100, posY = 50, prevLocationId = 1, bgImg = "a_bg_002", iconName = "icon_002" },
			new LocationMaster { locationId = 3, areaId = 2, name = "Deep Woods", posX = 0, posY = 0, bgImg = "a_bg_003", iconName = "icon_003" },
			new LocationMaster { locationId = EventLocationId, name = "Harvest Festival", bgImg = "a_bg_001", iconName = "icon_001" },
		};

		public const int EventLocationId = 100;	// the event's location (in no area): ajax/quest/eventlist, the coop event mission

		public const int DreamQuestId = 9999999;	// the id UI_Dream asks for

		public static readonly List<QuestMaster> Quests = new List<QuestMaster>
		{
			NewQuest(1, 1, "1-1", 1),
			StoryBefore(NewQuest(2, 1, "1-2", 1), "talk_quest_0002_before", "Before the bridge"),
			NewQuest(3, 2, "2-1", 1),
			NewQuest(4, 3, "3-1", 1),
			NewQuest(5, EventLocationId, "Festival", 1),
			Scenario(NewQuest(DreamQuestId, 0, "Dream", 1), "Dream"),
		};

		/// <summary>
		/// A quest of one stage on mapId (StageData/00000001: a boss map, cleared when its enemies are
		/// down, with a goal warp too) with two small monsters, the second dropping a Rune of Power; a treasure
		/// box of gold, a pot, a poison mushroom, and a switch that opens the door.
		/// </summary>
		private static QuestMaster NewQuest(int questId, int locationId, string name, int mapId)
		{
			QuestMaster quest = new QuestMaster { questId = questId, locationId = locationId, name = name };
			StageMaster stage = new StageMaster { stageId = 1, mapId = mapId };
			stage.stageEnemyParams.Add(new EnemyParamMaster { smonId = 1, monsterId = 1, hp = 100 + (questId == DreamQuestId ? 0 : questId * 20), atk = 60, def = 10, hit = 10, agi = 10, exp = 10, gold = 50, range = 5f });
			stage.stageEnemies.Add(new EnemyMaster { id = 1, spawnId = 1, smonId = 1 });
			stage.stageEnemies.Add(new EnemyMaster { id = 2, spawnId = 2, smonId = 1, dropId = 8, dropNum = 1, itemId = 100120 });
			stage.stageWarps.Add(new WarpMaster { id = 1, mapId = mapId, spawnId = 1 });
			stage.stageTreasures.Add(new TreasureMaster { id = 1, mapId = mapId, spawnId = 1, dropId = 2, dropNum = 100 });
			stage.stageObjects.Add(new PlacementMaster { id = 1, spawnId = 1, name = "obj_00010001", hp = 1 });
			stage.stageObjects.Add(new PlacementMaster { id = 2, spawnId = 2, name = "obj_00010002", hp = 1, atk = 20 });
			stage.stageDoors.Add(new DoorMaster { spawnId = 1, name = "obj_00010004", open0 = 2, open0_val1 = 3, open0_val2 = -1, close0 = 4, close0_val1 = 3, close0_val2 = -1 });
			quest.stages.Add(stage);
			return quest;
		}

		public static readonly List<MonsterMaster> Monsters = new List<MonsterMaster>
		{
			new MonsterMaster { id = 1, name = "Slime", modelId = 1 },
		};

		/// <summary>
		/// The monsters' attack 10000001 (also the hero's action skill), the other cards' action skills
		/// 10000002-6, and the three steps of each weapon type's normal attack combo (Player.
		/// GetNormalAttackSkillId: weapon type * 10000 + 100 + step); all hit with attack 1.
		/// </summary>
		public static readonly List<ActionSkillMaster> ActionSkills = new List<ActionSkillMaster>
		{
			new ActionSkillMaster { skillId = 10000001, name = "Attack", range = 1.5f, atkId1 = 1 },
		}
		.Concat(Enumerable.Range(2, 5).Select(n => new ActionSkillMaster { skillId = 10000000 + n, name = "Strike", sp = 30, range = 1.5f, atkId1 = 1 }))
		.Concat(Enumerable.Range(1, 6).SelectMany(w => Enumerable.Range(0, 3).Select(step => new ActionSkillMaster { skillId = w * 10000 + 100 + step, name = "Combo", range = 1.5f, atkId1 = 1 })))
		.ToList();

		public static readonly List<AttackMaster> Attacks = new List<AttackMaster>
		{
			new AttackMaster { atkId = 1, name = "Attack", actId = "attack", hits = { new HitMaster { orderId = 1, val = 100, target = 5, type = 1 } } },
			// the poison mushroom's spores (PoisonMushroom)
			new AttackMaster { atkId = 20009000, name = "Spores", actId = "trap", hits = { new HitMaster { orderId = 1, val = 30, stat = 4, statGain = 100, statVal1 = 10 } } },
		};

		/// <summary>
		/// The quest with a story (talk script Event/&lt;talk&gt;) before it, under title.
		/// </summary>
		private static QuestMaster StoryBefore(QuestMaster quest, string talk, string title)
		{
			quest.beforeTalkEventName = talk;
			quest.beforeTalkEventNameTitle = title;
			return quest;
		}

		/// <summary>
		/// A scenario quest (the dream): the hero can't fall, and the stage event graph
		/// AISystem/StageEvent/&lt;ev&gt; ends it (the dream: its enemies down, the quest fails on to the area).
		/// </summary>
		private static QuestMaster Scenario(QuestMaster quest, string ev)
		{
			quest.scenarioFlag = 1;
			quest.stages[0].ev = ev;
			return quest;
		}

		public static QuestMaster GetQuest(int questId)
		{
			QuestMaster quest = Quests.FirstOrDefault(q => q.questId == questId);
			if (quest == null) { throw new ApiException(Error.ERR_QUEST_NOT_OPEN); }
			return quest;
		}

		public static int AreaOfQuest(QuestMaster quest)
		{
			LocationMaster location = Locations.FirstOrDefault(l => l.locationId == quest.locationId);
			return location == null ? 0 : location.areaId;
		}

		/// <summary>
		/// The quests of an area, in order.
		/// </summary>
		public static List<QuestMaster> QuestsOfArea(int areaId)
		{
			return Quests.Where(q => AreaOfQuest(q) == areaId).ToList();
		}

		/// <summary>
		/// The NPC helper offered with every quest.
		/// </summary>
		public const int NpcUserId = 0;
		public const int NpcCardId = 10400000;
	}
}
