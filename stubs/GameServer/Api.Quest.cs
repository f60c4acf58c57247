/*
 * URLs of the map and the quests: worlds, areas, quest lists, events, talk reads, and a quest's
 * course (generate, continue, retire, complete). A quest is open when it is the first of the
 * master's list or the one before it is cleared; generating one asks for its token back at the
 * end, where the rewards (the quest's own and what the battle reports) go to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;

namespace GameServer
{
	public sealed partial class Api
	{
		// QuestModel.Param.Status
		private const int QuestLock = 0;
		private const int QuestNew = 1;
		private const int QuestNormal = 2;
		private const int QuestCleared = 4;

		// AreaModel.Param.Status
		private const int AreaLock = 0;
		private const int AreaOpen = 1;
		private const int AreaCleared = 2;

		private const int ContinueOneCrystal = 5;
		private const int ContinueAllCrystal = 15;
		private const int MaxContinueCount = 3;
		private const int BoostRate = 2;

		/// <summary>
		/// The quest's state for the player: cleared or tried as recorded, else new when open.
		/// </summary>
		private static int QuestStatus(Player player, Master.QuestMaster quest)
		{
			QuestProgress progress;
			if (player.quests.TryGetValue(quest.questId, out progress) && progress.status != QuestLock)
			{
				return progress.status;
			}
			List<Master.QuestMaster> line = Master.Quests.Where(q => Master.AreaOfQuest(q) != 0).ToList();
			int index = line.IndexOf(quest);
			if (index <= 0)
			{
				return QuestNew;
			}
			return QuestStatus(player, line[index - 1]) == QuestCleared ? QuestNew : QuestLock;
		}

		private static int AreaStatus(Player player, int areaId)
		{
			List<int> statuses = Master.QuestsOfArea(areaId).Select(q => QuestStatus(player, q)).ToList();
			if (statuses.Count == 0 || statuses.All(s => s == QuestLock)) { return AreaLock; }
			return statuses.All(s => s == QuestCleared) ? AreaCleared : AreaOpen;
		}

		/// <summary>
		/// QuestModel.Param of a quest for the player.
		/// </summary>
		private static Dictionary<string, object> QuestParam(Player player, Master.QuestMaster quest)
		{
			QuestProgress progress = player.Quest(quest.questId);
			return new Dictionary<string, object>
			{
				{ "questId", quest.questId },
				{ "name", quest.name },
				{ "locationId", quest.locationId },
				{ "requiredStamina", quest.requiredStamina },
				{ "clearRequirement", quest.clearRequirement },
				{ "beforeTalkEventNameTitle", quest.beforeTalkEventNameTitle },
				{ "beforeTalkEventName", quest.beforeTalkEventName },
				{ "beforeRead", progress.beforeRead },
				{ "afterTalkEventNameTitle", quest.afterTalkEventNameTitle },
				{ "afterTalkEventName", quest.afterTalkEventName },
				{ "afterRead", progress.afterRead },
				{ "questStatus", QuestStatus(player, quest) },
				{ "mapIds", quest.MapIds },
				{ "npc", new List<object> { NpcHelper() } },
			};
		}

		private static Dictionary<string, object> WorldParam(Master.WorldMaster world)
		{
			return new Dictionary<string, object> { { "id", world.id }, { "worldId", world.id }, { "name", world.name } };
		}

		[Url("ajax/world/list")]
		object WorldList(Call call)
		{
			Player player = call.Player;
			return new Dictionary<string, object> { { "worlds", Master.Worlds.Select(WorldParam).ToList() } };
		}

		/// <summary>
		/// AreaListSendParam (wid) -> the world with its areas and their state.
		/// </summary>
		[Url("ajax/area/list")]
		object AreaList(Call call)
		{
			Player player = call.Player;
			int wid = call.Int("wid");
			Master.WorldMaster world = Master.Worlds.FirstOrDefault(w => w.id == wid);
			if (world == null) { throw new ApiException(Error.Unknown); }
			Dictionary<string, object> result = WorldParam(world);
			result["areas"] = Master.Areas.Where(a => a.worldId == wid).Select(a => new Dictionary<string, object>
			{
				{ "areaId", a.areaId },
				{ "name", a.name },
				{ "areaStatus", AreaStatus(player, a.areaId) },
			}).ToList();
			return result;
		}

		/// <summary>
		/// QuestListSendParam (hard, wid, aid) -> the area's state, its open locations and quests
		/// (newest first, as UI_Area reads them), and the helpers (other players, then the NPC of the quests).
		/// </summary>
		[Url("ajax/quest/list")]
		object QuestList(Call call)
		{
			Player player = call.Player;
			int aid = call.Int("aid");
			call.Int("wid");
			call.Int("hard");
			if (!Master.Areas.Any(a => a.areaId == aid)) { throw new ApiException(Error.Unknown); }
			List<Master.QuestMaster> quests = Master.QuestsOfArea(aid).Where(q => QuestStatus(player, q) != QuestLock).Reverse().ToList();
			List<Master.LocationMaster> locations = Master.Locations.Where(l => quests.Any(q => q.locationId == l.locationId)).ToList();
			// the other players: an "adventurer" (not followed) is offered to follow after the quest (UI_Result)
			List<object> friends = State.Players.Values.Where(p => p != player).Take(10).Select(p => { Dictionary<string, object> f = FriendInfo(player, p); f["adventureFlag"] = !player.follows.Contains(p.info.id); return (object)f; }).ToList();
			return new Dictionary<string, object>
			{
				{ "areaStatus", AreaStatus(player, aid) },
				{ "locations", locations },
				// out of the tutorial, with other players to help, a quest has no NPC of its own (UI_Area lists its NPC instead of them)
				{ "quests", quests.Select(q => { Dictionary<string, object> param = QuestParam(player, q); if (player.tutorial == Player.TutorialNone && friends.Count > 0) param["npc"] = new List<object>(); return param; }).ToList() },
				{ "friends", friends },
				{ "banner", new List<object>() },
			};
		}

		/// <summary>
		/// QuestEventListModel: the event's location (LocationEventModel.Param) and its quests.
		/// </summary>
		[Url("ajax/quest/eventlist")]
		object QuestEventList(Call call)
		{
			Player player = call.Player;
			Master.LocationMaster l = Master.Locations.First(x => x.locationId == Master.EventLocationId);
			Dictionary<string, object> location = new Dictionary<string, object> { { "locationId", l.locationId }, { "name", l.name }, { "bgImg", l.bgImg }, { "iconName", l.iconName }, { "limitTimeInfo", EventLimitTimeInfo() }, { "bannerImg", "event_001" }, { "advertiseImg", "event_001" } };
			return new Dictionary<string, object> { { "events", new List<object> { location } }, { "quests", Master.Quests.Where(q => q.locationId == Master.EventLocationId).Select(q => QuestParam(player, q)).ToList() } };
		}

		/// <summary>
		/// The event's period as the client shows it: to the end of the month.
		/// </summary>
		private string EventLimitTimeInfo()
		{
			return "~" + new DateTime(State.Now().Year, State.Now().Month, 1).AddMonths(1).AddDays(-1).ToString("yyyy/MM/dd") + " 23:59";
		}

		/// <summary>
		/// TalkReadModel.RequestSendForm (qid, baType: 0 before, 1 after, hard): marks the talk
		/// read; the first read gives a Rune of Power to the present box. ERR_QUEST_READED when it
		/// was read.
		/// </summary>
		[Url("ajax/quest/talkread")]
		object TalkRead(Call call)
		{
			Player player = call.Player;
			Master.QuestMaster quest = Master.GetQuest(call.Int("qid"));
			int baType = call.Int("baType");
			QuestProgress progress = player.Quest(quest.questId);
			if ((baType == 0 ? progress.beforeRead : progress.afterRead) != 0) { throw new ApiException(Error.ERR_QUEST_READED); }
			if (baType == 0) { progress.beforeRead = 1; } else { progress.afterRead = 1; }
			Present present = State.AddPresent(player, 8, "100120,1", Master.GetItem(100120).name);
			return new Dictionary<string, object>
			{
				{ "presentNum", player.status.presentNum },
				{ "reward", new Dictionary<string, object> { { "id", 0 }, { "rewardType", present.type }, { "rewardId", 100120 }, { "rewardNum", 1 } } },
			};
		}

		/// <summary>
		/// QuestGetDreamModel: the dream (first) quest with the player's hero and a sword; the
		/// player's tutorial begins with it.
		/// </summary>
		[Url("ajax/quest/getdream")]
		object GetDream(Call call)
		{
			Player player = call.Player;
			player.AdvanceTutorial(Player.TutorialNone, Player.TutorialQuestDream);
			Card hero = player.cards.FirstOrDefault(c => c.cId == Master.HeroCardId) ?? Master.GetCard(Master.HeroCardId);
			return new Dictionary<string, object>
			{
				{ "card", hero },
				{ "weapon", Master.Clone(Master.GetWeapon(Master.DefaultWeapons[0])) },
				{ "quest", QuestParam(player, Master.GetQuest(Master.DreamQuestId)) },
			};
		}

		//==========================================================================================
		// A quest's course
		//==========================================================================================

		/// <summary>
		/// QuestGenerateModel.RequestSendForm (qt, qid, did, fid, fcid, hard) -> the quest's
		/// stages, monsters, skills and attacks, qt back and a continue token. ERR_QUEST_NOT_OPEN
		/// for a locked quest, ERR_DECK_NO_SET_CARD for a party without leader,
		/// ERR_QUEST_COST_OVER when the party costs more than the player's maxCost,
		/// ERR_QUEST_NOT_ENOUGH_STAMINA when the player's stamina is short of the quest's.
		/// </summary>
		[Url("ajax/quest/generate")]
		object QuestGenerate(Call call)
		{
			Player player = call.Player;
			string qt = call.Str("qt");
			Master.QuestMaster quest = Master.GetQuest(call.Int("qid"));
			int did = call.Int("did");
			call.Int("fid");
			call.Int("hard");
			if (quest.questId != Master.DreamQuestId && QuestStatus(player, quest) == QuestLock) { throw new ApiException(Error.ERR_QUEST_NOT_OPEN); }
			if (did < 0 || did >= player.decks.Count) { throw new ApiException(Error.Unknown); }
			List<Unit> party = player.decks[did].units.Where(u => u.odrNo >= 0 && u.odrNo < 4).ToList();
			if (!party.Any(u => u.odrNo == 0)) { throw new ApiException(Error.ERR_DECK_NO_SET_CARD); }
			int cost = party.Sum(u => { Card c = player.FindCard(u.ucId); return c == null ? 0 : c.cost; });
			if (cost > player.status.maxCost + player.addParameter.costUp) { throw new ApiException(Error.ERR_QUEST_COST_OVER); }
			if (quest.questId != Master.DreamQuestId && !player.SpendStamina(State.Now(), quest.requiredStamina)) { throw new ApiException(Error.ERR_QUEST_NOT_ENOUGH_STAMINA); }

			QuestProgress progress = player.Quest(quest.questId);
			if (QuestStatus(player, quest) == QuestNew) { progress.status = QuestNormal; }
			player.questToken = qt;
			player.questId = quest.questId;
			player.continueToken = State.NewToken();
			return GeneratedQuest(quest, qt, player.continueToken);
		}

		/// <summary>
		/// QuestGenerateModel.Param of a quest.
		/// </summary>
		private static Dictionary<string, object> GeneratedQuest(Master.QuestMaster quest, string qt, string ct)
		{
			return new Dictionary<string, object>
			{
				{ "qt", qt },
				{ "ct", ct },
				{ "scenarioFlag", quest.scenarioFlag },
				{ "subMission", new List<object>() },
				{ "stageDatas", quest.stages },
				{ "monsters", Master.Monsters },
				{ "actionSkills", Master.ActionSkills },
				{ "attacks", Master.Attacks },
				{ "statuses", new List<object>() },
				{ "continueCostList", new Dictionary<string, object> { { "one", ContinueOneCrystal }, { "all", ContinueAllCrystal } } },
				{ "maxContinueCount", MaxContinueCount },
			};
		}

		private static void CheckQuestToken(Call call, Player player)
		{
			if (string.IsNullOrEmpty(player.questToken) || call.Str("qt") != player.questToken)
			{
				throw new ApiException(Error.ERR_QUEST_NOT_OPEN);
			}
		}

		/// <summary>
		/// QuestContinueSendParam (nowCrystal, qt, ct) -> crystals left and the next continue token.
		/// </summary>
		[Url("ajax/quest/continueone")]
		object ContinueOne(Call call)
		{
			return Continue(call, ContinueOneCrystal);
		}

		[Url("ajax/quest/continueall")]
		object ContinueAll(Call call)
		{
			return Continue(call, ContinueAllCrystal);
		}

		private object Continue(Call call, int crystal)
		{
			Player player = call.Player;
			CheckQuestToken(call, player);
			if (call.Str("ct") != player.continueToken) { throw new ApiException(Error.Unknown); }
			Error code = SpendCrystal(call, player, crystal);
			player.continueToken = State.NewToken();
			return Answer(code, new Dictionary<string, object> { { "crystal", player.status.crystal }, { "ct", player.continueToken } });
		}

		/// <summary>
		/// QuestRetireSendParam (qt) -> the status; the quest ends without reward.
		/// </summary>
		[Url("ajax/quest/retire")]
		object QuestRetire(Call call)
		{
			Player player = call.Player;
			CheckQuestToken(call, player);
			player.questToken = null;
			return new Dictionary<string, object> { { "userStatus", player.status } };
		}

		/// <summary>
		/// QuestCompleteSendParam (qt, result: gold, soul, cardIds, weaponIds, itemIds, ...) ->
		/// QuestCompleteModel.Param: the quest is cleared; its exp, gold and soul (doubled by a
		/// running boost) and what the battle dropped go to the player, a coop quest gives its team bp
		/// (Master.AddBp), a level up opens buildings (openBuildList); the first and the second
		/// quest of the tutorial move it on.
		/// </summary>
		[Url("ajax/quest/complete")]
		object QuestComplete(Call call)
		{
			Player player = call.Player;
			CheckQuestToken(call, player);
			Call result = call.Object("result");
			Master.QuestMaster quest = Master.GetQuest(player.questId);

			UserStatus before = Master.Clone(player.status);
			bool boosted = player.status.boostType > 0 && player.boostEnd > State.Now();
			int boostType = boosted ? player.status.boostType : 0;
			int expRate = (boostType == 1 || boostType >= 4) ? BoostRate : 1;
			int moneyRate = (boostType == 2 || boostType >= 4) ? BoostRate : 1;
			int soulRate = (boostType == 3 || boostType >= 4) ? BoostRate : 1;
			int money = (quest.money + Math.Max(0, result.Int("gold"))) * moneyRate;
			int soul = (quest.soul + Math.Max(0, result.Int("soul"))) * soulRate;
			Master.AddExp(player.status, quest.exp * expRate);
			player.status.money += money;
			player.status.soul += soul;
			Master.AddBp(player.status, call.Url == "ajax/coop/complete" ? CoopTeamBp : 0);

			List<int> itemIds = result.IntList("itemIds").Where(Master.Items.ContainsKey).ToList();
			foreach (int iId in itemIds)
			{
				State.AddItem(player, iId, 1);
			}
			List<string> cardIds = result.IntList("cardIds").Where(Master.Cards.ContainsKey).Select(c => State.AddCard(player, c).ucId).ToList();
			List<string> weaponIds = result.IntList("weaponIds").Where(w => Master.Weapons.ContainsKey(w)).Select(w => State.AddWeapon(player, w).uwId).ToList();

			player.Quest(quest.questId).status = QuestCleared;
			player.questToken = null;
			if (quest.questId != Master.DreamQuestId)
			{
				player.AdvanceTutorial(Player.TutorialLocationSelect, Player.TutorialUnitEnhance);
				player.AdvanceTutorial(Player.TutorialQuestDream, Player.TutorialUpdateUserName);
			}

			Dictionary<string, object> data = DeckAll(player);
			data["boostType"] = boostType;
			data["userStatus"] = new Dictionary<string, object>
			{
				{ "before", before },
				{ "after", player.status },
				{ "expInfos", Enumerable.Range(before.level, player.status.level - before.level + 1).Select(lv => new Dictionary<string, object> { { "level", lv }, { "expPrev", lv > 1 ? Master.ExpNext(lv - 1) : 0 }, { "expNext", Master.ExpNext(lv) } }).ToList() },
				{ "bpInfos", Enumerable.Range(before.bpLevel, player.status.bpLevel - before.bpLevel + 1).Select(lv => new Dictionary<string, object> { { "bpLevel", lv }, { "bpPrev", lv > 1 ? Master.ExpNext(lv - 1) : 0 }, { "bpNext", Master.ExpNext(lv) }, { "bpName", Master.BpNames[lv - 1] } }).ToList() },
			};
			data["userCards"] = new List<object>();
			data["retRewards"] = new Dictionary<string, object>
			{
				{ "questRewards", new Dictionary<string, object> { { "getMoney", money }, { "getAether", 0 }, { "getCrystal", 0 } } },
				{ "drops", new Dictionary<string, object> { { "getItems", itemIds }, { "getCards", cardIds }, { "getWeapons", weaponIds } } },
			};
			data["openBuildList"] = OpenBuildings(before.level, player.status.level);
			data["achievements"] = new List<object>();
			return data;
		}
	}
}
