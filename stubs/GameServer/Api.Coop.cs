/*
 * URLs of coop play (coop/*): the coop quest list, the rooms (create, apply by party number,
 * server = the room as it is, cancel, updatedeck) and a room's quest (coopgenerate, then continue,
 * retire and complete, which are the quest's own for each member). A room has four slots; its
 * creator is the host. Each member has an access id (the token the client sent at create, a new
 * one at apply) by which the room's socket relay (CoopRelay, at the room's wsHost on this same
 * server) knows it. A member's character is a unit of its decks: the leader of its current party
 * at first, then the one updatedeck names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Network;

namespace GameServer
{
	public partial class State
	{
		/// <summary>
		/// The coop rooms by id.
		/// </summary>
		public readonly Dictionary<string, CoopRoom> CoopRooms = new Dictionary<string, CoopRoom>();

		/// <summary>
		/// A five-digit party number that no open room has.
		/// </summary>
		public string NewPartyNumber()
		{
			string number;
			do
			{
				number = (10000 + Random.Next(90000)).ToString();
			}
			while (CoopRooms.Values.Any(r => r.partyNumber == number));
			return number;
		}

		/// <summary>
		/// The room (not cancelled) that has a member of this access id, or null.
		/// </summary>
		public CoopRoom FindCoopRoomOfMember(string accessId)
		{
			return CoopRooms.Values.FirstOrDefault(r => r.status != CoopRoom.Canceled && r.FindMember(accessId) != null);
		}
	}

	public sealed class CoopRoom
	{
		// RoomModel.UserLobby.Status
		public const int Waiting = 10;
		public const int Canceled = 30;
		public const int Playing = 100;

		// RoomModel.SlotInfo.Status
		public const int SlotWaiting = 10;
		public const int SlotApplied = 20;

		public const int SlotNum = 4;

		public string id;
		public int questId;
		public string partyNumber;
		public int hostUserId;
		public int status = Waiting;
		public int expiredAt;
		public readonly CoopMember[] slots = new CoopMember[SlotNum];

		public CoopMember FindMember(string accessId)
		{
			return slots.FirstOrDefault(m => m != null && m.accessId == accessId);
		}

		public CoopMember FindMember(Player player)
		{
			return slots.FirstOrDefault(m => m != null && m.player == player);
		}

		/// <summary>
		/// Takes the member out of the room: the host's leaving a waiting room cancels it.
		/// </summary>
		public void Remove(CoopMember member)
		{
			int index = Array.IndexOf(slots, member);
			if (index < 0)
			{
				return;
			}
			slots[index] = null;
			if (member.player.info.id == hostUserId && status == Waiting)
			{
				status = Canceled;
			}
		}
	}

	public sealed class CoopMember
	{
		public Player player;
		public string accessId;
		public string ueId;
	}

	public sealed partial class Api
	{
		private const int CoopListId = 1;
		private const int CoopTeamBp = 50;
		private const int MaxCoopRooms = 100;
		private const int CoopRoomLifeSeconds = 60 * 60;

		/// <summary>
		/// The room socket relay of this server (set when the server starts).
		/// </summary>
		public CoopRelay CoopRelay { get; set; }

		/// <summary>
		/// CoopQuestModel.Param: one coop mission (the portal shows the first of the list) whose
		/// quests are the map's quests, and the event's mission with the event's quests.
		/// </summary>
		[Url("ajax/coop/questlist")]
		object CoopQuestList(Call call)
		{
			Player player = call.Player;
			List<Dictionary<string, object>> quests = new List<Dictionary<string, object>>();
			foreach (Master.QuestMaster quest in Master.Quests.Where(q => q.locationId != 0))
			{
				quests.Add(new Dictionary<string, object>
				{
					{ "questId", quest.questId },
					{ "listId", quest.locationId == Master.EventLocationId ? Master.EventLocationId : CoopListId },
					{ "appear", 1 },
					{ "name", quest.name },
					{ "teamExp", quest.exp },
					{ "teamBp", CoopTeamBp },
					{ "talkEventName", string.Empty },
					{ "clearRequirement", quest.clearRequirement },
					{ "difficulty", 1 },
					{ "questStatus", QuestStatus(player, quest) },
				});
			}
			return new Dictionary<string, object>
			{
				{ "coopLists", new List<object> { new Dictionary<string, object> { { "locationId", CoopListId }, { "name", "Coop Mission" } } } },
				{ "coopEventLists", Master.Locations.Where(l => l.locationId == Master.EventLocationId).Select(l => new Dictionary<string, object> { { "locationId", l.locationId }, { "name", l.name }, { "bannerImg", "event_001" }, { "limitTimeInfo", EventLimitTimeInfo() } }).ToList() },
				{ "coopQuests", quests },
			};
		}

		/// <summary>
		/// RoomModel.RequestCreate (questId, token) -> RoomModel.Param of a new room whose host is
		/// the caller, under the access id token. ERR_COOP_TOO_MANY_PARTIES when the server has
		/// too many rooms.
		/// </summary>
		[Url("ajax/coop/create")]
		object CoopCreate(Call call)
		{
			Player player = call.Player;
			Master.QuestMaster quest = Master.GetQuest(call.Int("questId"));
			string token = call.Str("token");
			LeaveCoopRooms(player);
			if (State.CoopRooms.Values.Count(r => r.status != CoopRoom.Canceled) >= MaxCoopRooms)
			{
				throw new ApiException(Error.ERR_COOP_TOO_MANY_PARTIES);
			}

			CoopRoom room = new CoopRoom();
			room.id = State.NewToken();
			room.questId = quest.questId;
			room.partyNumber = State.NewPartyNumber();
			room.hostUserId = player.info.id;
			room.expiredAt = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + CoopRoomLifeSeconds;
			room.slots[0] = new CoopMember { player = player, accessId = token, ueId = LeaderUeId(player) };
			State.CoopRooms.Add(room.id, room);
			return RoomParam(room);
		}

		/// <summary>
		/// RoomModel.RequestJoin (questId, partyNumber) -> RoomModel.Param of the waiting room of
		/// that number and quest, with the caller in its first free slot;
		/// ERR_COOP_SEARCH_NOT_FOUND_LOBBY when there is none or it is full.
		/// </summary>
		[Url("ajax/coop/apply")]
		object CoopApply(Call call)
		{
			Player player = call.Player;
			int questId = call.Int("questId");
			string partyNumber = call.Str("partyNumber");
			CoopRoom room = State.CoopRooms.Values.FirstOrDefault(r => r.status == CoopRoom.Waiting && r.partyNumber == partyNumber && r.questId == questId);
			if (room == null)
			{
				throw new ApiException(Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY);
			}
			if (room.FindMember(player) != null)
			{
				return RoomParam(room);
			}
			int slot = Array.IndexOf(room.slots, null);
			if (slot < 0)
			{
				throw new ApiException(Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY);
			}
			LeaveCoopRooms(player);
			room.slots[slot] = new CoopMember { player = player, accessId = State.NewToken(), ueId = LeaderUeId(player) };
			return RoomParam(room);
		}

		/// <summary>
		/// RoomModel.RequestRoomInfo (id) -> the room as it is now; ERR_COOP_CANCEL_ALREADY when its
		/// host has cancelled it, ERR_COOP_SEARCH_NOT_FOUND_LOBBY when there is no such room or the
		/// caller is no member of it (any more).
		/// </summary>
		[Url("ajax/coop/server")]
		object CoopServer(Call call)
		{
			return RoomParam(CallersRoom(call, false));
		}

		/// <summary>
		/// RoomModel.RequestLeave (id): the caller leaves the room (the host's leaving cancels a
		/// waiting room); ERR_COOP_SEARCH_NOT_FOUND_LOBBY when it is not in it (any more).
		/// </summary>
		[Url("ajax/coop/cancel")]
		object CoopCancel(Call call)
		{
			CoopRoom room = CallersRoom(call, true);
			room.Remove(room.FindMember(call.Player));
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// CoopUpdateDeckSendParam (ueid) -> nothing: the caller's character in its waiting room
		/// becomes that unit of its decks.
		/// </summary>
		[Url("ajax/coop/updatedeck")]
		object CoopUpdateDeck(Call call)
		{
			Player player = call.Player;
			string ueid = call.Str("ueid");
			CoopRoom room = State.CoopRooms.Values.FirstOrDefault(r => r.status == CoopRoom.Waiting && r.FindMember(player) != null);
			if (room == null)
			{
				throw new ApiException(Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY);
			}
			if (FindUnit(player, ueid) == null)
			{
				throw new ApiException(Error.ERR_DECK_NO_SET_CARD);
			}
			room.FindMember(player).ueId = ueid;
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// QuestGenerateModel.RequestCoop (id, questToken) -> QuestGenerateModel.Param of the
		/// room's quest for the caller, a member; the host's call starts the room's play, a guest
		/// gets it once the room plays (ERR_COOP_SEARCH_NOT_FOUND_LOBBY before).
		/// </summary>
		[Url("ajax/coop/coopgenerate")]
		object CoopGenerate(Call call)
		{
			CoopRoom room = CallersRoom(call, false);
			Player player = call.Player;
			string questToken = call.Str("questToken");
			if (room.status != CoopRoom.Playing && player.info.id != room.hostUserId)
			{
				throw new ApiException(Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY);
			}
			room.status = CoopRoom.Playing;

			Master.QuestMaster quest = Master.GetQuest(room.questId);
			player.questToken = questToken;
			player.questId = quest.questId;
			player.continueToken = State.NewToken();
			return GeneratedQuest(quest, questToken, player.continueToken);
		}

		[Url("ajax/coop/continueone")]
		object CoopContinueOne(Call call)
		{
			return Continue(call, ContinueOneCrystal);
		}

		[Url("ajax/coop/continueall")]
		object CoopContinueAll(Call call)
		{
			return Continue(call, ContinueAllCrystal);
		}

		[Url("ajax/coop/retire")]
		object CoopRetire(Call call)
		{
			return QuestRetire(call);
		}

		[Url("ajax/coop/complete")]
		object CoopComplete(Call call)
		{
			return QuestComplete(call);
		}

		/// <summary>
		/// The room of the call's id with the caller in it.
		/// </summary>
		private CoopRoom CallersRoom(Call call, bool cancelledToo)
		{
			Player player = call.Player;
			CoopRoom room;
			if (!State.CoopRooms.TryGetValue(call.Str("id"), out room))
			{
				throw new ApiException(Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY);
			}
			if (room.status == CoopRoom.Canceled && !cancelledToo)
			{
				throw new ApiException(Error.ERR_COOP_CANCEL_ALREADY);
			}
			if (room.FindMember(player) == null)
			{
				throw new ApiException(Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY);
			}
			return room;
		}

		/// <summary>
		/// The player leaves the waiting rooms it is in (one room at a time).
		/// </summary>
		private void LeaveCoopRooms(Player player)
		{
			foreach (CoopRoom room in State.CoopRooms.Values.Where(r => r.status == CoopRoom.Waiting).ToList())
			{
				CoopMember member = room.FindMember(player);
				if (member != null)
				{
					room.Remove(member);
				}
			}
		}

		private static Unit FindUnit(Player player, string ueId)
		{
			return player.decks.SelectMany(d => d.units).FirstOrDefault(u => u.ueId == ueId);
		}

		private static string LeaderUeId(Player player)
		{
			int deckNo = (player.status.deckNo >= 0 && player.status.deckNo < player.decks.Count) ? player.status.deckNo : 0;
			Unit leader = player.decks[deckNo].units.FirstOrDefault(u => u.odrNo == 0) ?? player.decks[deckNo].units.FirstOrDefault();
			if (leader == null)
			{
				throw new ApiException(Error.ERR_DECK_NO_SET_CARD);
			}
			return leader.ueId;
		}

		/// <summary>
		/// RoomModel.Param of a room.
		/// </summary>
		private Dictionary<string, object> RoomParam(CoopRoom room)
		{
			List<object> slotInfos = new List<object>();
			foreach (CoopMember member in room.slots)
			{
				if (member == null)
				{
					slotInfos.Add(new Dictionary<string, object> { { "status", CoopRoom.SlotWaiting } });
					continue;
				}
				Player player = member.player;
				Unit unit = FindUnit(player, member.ueId) ?? new Unit();
				slotInfos.Add(new Dictionary<string, object>
				{
					{ "status", CoopRoom.SlotApplied },
					{ "userInfo", new Dictionary<string, object>
						{
							{ "userId", player.info.id },
							{ "token", member.accessId },
							{ "name", player.info.name },
							{ "level", player.status.level },
							{ "bpName", player.status.bpName },
							{ "equipment", new Dictionary<string, object> { { "eid", unit.ueId }, { "ucid", unit.ucId }, { "uwid", unit.uwId } } },
							{ "card", player.FindCard(unit.ucId) },
							{ "weapon", player.FindWeapon(unit.uwId) ?? new Weapon { wId = -1 } },
						}
					},
				});
			}
			return new Dictionary<string, object>
			{
				{ "userLobby", new Dictionary<string, object>
					{
						{ "id", room.id },
						{ "hostUserId", room.hostUserId },
						{ "slotInfos", slotInfos },
						{ "status", room.status },
						{ "questId", room.questId },
						{ "wsHost", CoopRelay != null ? CoopRelay.Address : CoopRelay.DefaultAddress() },
						{ "expiredAt", room.expiredAt },
						{ "partyNumber", room.partyNumber },
					}
				},
			};
		}
	}
}
