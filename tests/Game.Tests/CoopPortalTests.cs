// The portal's coop jobs on the stand-ins, through CoopManager as the portal's menus call it: the
// coop quest list, making a room and joining one by its party number, the room menu:
// a change of unit, a member getting ready, the host starting the quest for both. The other
// member of the room is played by the test over the room server's socket.
extern alias server;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using App.Network;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CoopPortalTests
{
	[Fact]
	public void ThePortalListsTheCoopMissionAndTheQuestsOfIt()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			world.StartGame();
			OpenPortal();

			// UI_Portal.Open_Imp's request, then UI_PortalQuestListMenu's quests of the mission
			CoopQuestModel answer = null;
			Singleton<NetworkManager>.I.StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<CoopQuestModel>("ajax/coop/questlist", ret => answer = ret));
			Assert.True(CoopTestWorld.Pump(() => answer != null));

			Assert.Equal(Error.None, answer.Error);
			CoopQuestModel.Mission mission = Assert.Single(answer.result.coopLists);
			Assert.False(string.IsNullOrEmpty(mission.name));
			List<CoopQuestModel.Quest> quests = answer.result.coopQuests.FindAll(o => o.listId == mission.locationId);
			Assert.Contains(quests, q => q.questId == 1 && q.name == "1-1");
			Assert.Equal(QuestModel.Param.Status.New, quests.First(q => q.questId == 1).QuestStatus);
		}
	}

	[Fact]
	public void TheHostMakesARoomAndAMemberWhoComesInShowsInItsSlot()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			world.StartGame();
			CoopManager coop = OpenPortal();

			// UI_PortalSelectMenu.CreateRoom
			bool? created = null;
			coop.CreateRoom(1, ret => created = ret);
			Assert.True(CoopTestWorld.Pump(() => created.HasValue));
			Assert.True(created.Value);
			Assert.True(coop.IsCoop);
			Assert.Equal(CoopManager.RoomStatus.LOBBY, coop.NowStatus);
			Assert.True(coop.IsRoomOwner());
			Assert.True(Singleton<ValnetixWebSocket>.I.IsConnected());
			Assert.True(Singleton<KtbWebSocket>.I.IsConnected());
			RoomModel.UserLobby lobby = coop.RoomInfo.userLobby;
			Assert.Equal(5, lobby.partyNumber.Length);
			Assert.Equal("ws://127.0.0.1:" + world.Server.Port + "/coop/ws", lobby.wsHost);
			Assert.Equal(0, coop.GetLocalClientInfo().slotIndex);

			// another player joins by the party number and tells the room its state, as the room menu does
			int guestUserId;
			string guestToken = world.NewPlayer(out guestUserId);
			JsonElement joined = world.Call("ajax/coop/apply", new { questId = 1, partyNumber = lobby.partyNumber }, guestToken).GetProperty("userLobby");
			string guestId = joined.GetProperty("slotInfos")[1].GetProperty("userInfo").GetProperty("token").GetString();
			using (CoopTestMember guest = new CoopTestMember(lobby.wsHost, guestId, 1))
			{
				Assert.True(guest.Join(lobby.id).positive);
				Coop_Model_ClientStatus status = new Coop_Model_ClientStatus { status = (int)CoopManager.ClientStatus.WAIT, dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters };
				int id = guest.Send(status, ValnetixWebSocket.BROADCAST_ID);
				Assert.NotNull(guest.Take<Coop_Model_ACK>(a => a.ack == id && a.positive));

				// the newcomer's packet makes the host read the room again
				Assert.True(CoopTestWorld.Pump(() => coop.GetClientInfo(guestId) != null));
				CoopManager.ClientInfo info = coop.GetClientInfo(guestId);
				Assert.Equal(1, info.slotIndex);
				Assert.Equal(guestUserId, info.userId);
				Assert.False(info.isOwner);
				Assert.Equal(RoomModel.SlotInfo.Status.APPLIED, coop.SlotList[1].status);
				Assert.Equal(2, coop.GetValidClientCount());

				// the host's state comes to the newcomer
				Coop_Model_ClientStatus hostStatus = guest.Take<Coop_Model_ClientStatus>(s => s.from_user_id == coop.GetLocalAccessId());
				Assert.NotNull(hostStatus);
				Assert.Equal((int)CoopManager.ClientStatus.READY, hostStatus.status);
			}
		}
	}

	[Fact]
	public void AClientJoinsARoomByItsPartyNumber()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			world.StartGame();
			CoopManager coop = OpenPortal();

			int hostUserId;
			string hostToken = world.NewPlayer(out hostUserId);
			string hostId = Guid.NewGuid().ToString("N");
			JsonElement lobby = world.Call("ajax/coop/create", new { questId = 1, token = hostId }, hostToken).GetProperty("userLobby");
			using (CoopTestMember host = new CoopTestMember(lobby.GetProperty("wsHost").GetString(), hostId, 0))
			{
				Assert.True(host.Join(lobby.GetProperty("id").GetString()).positive);

				// UI_PortalSearchNumMenu.RequestSearchRoom
				bool? joined = null;
				coop.JoinRoom(1, lobby.GetProperty("partyNumber").GetString(), RoomModel.SlotInfo.Status.WAITING, ret => joined = ret);
				Assert.True(CoopTestWorld.Pump(() => joined.HasValue));
				Assert.True(joined.Value);
				Assert.Equal(CoopManager.RoomStatus.LOBBY, coop.NowStatus);
				Assert.False(coop.IsRoomOwner());
				Assert.Equal(hostId, coop.GetOwnerAccessId());
				Assert.Equal(1, coop.GetLocalClientInfo().slotIndex);
				Assert.Equal(CoopManager.ClientStatus.WAIT, coop.GetLocalClientInfo().status);

				// the room menu opens and sends the client's state (UI_PortalRoomMenu.SendClientStatus)
				Coop_Model_ClientStatus status = new Coop_Model_ClientStatus { status = (int)coop.GetLocalClientInfo().status };
				coop.SendRoomPacketBroadcast(status, true, false);
				Coop_Model_ClientStatus got = host.Take<Coop_Model_ClientStatus>();
				Assert.NotNull(got);
				Assert.Equal(coop.GetLocalAccessId(), got.from_user_id);
				Assert.Equal((int)CoopManager.ClientStatus.WAIT, got.status);
				Assert.Equal((int)StageObject.SpecialTargetId.AllRoomCharacters, got.dest_object_id);
				Assert.True(CoopTestWorld.Pump(() => Singleton<ValnetixWebSocket>.I.IsCompleteSend(got.sequence_no)));
			}
		}
	}

	[Fact]
	public void InTheRoomAMemberChangesItsUnitGetsReadyAndTheHostStartsTheQuestForBoth()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			string token = world.StartGame();
			CoopManager coop = OpenPortal();

			string guestId, guestToken;
			using (CoopTestMember guest = world.RoomWithGuest(coop, CoopManager.ClientStatus.WAIT, out guestId, out guestToken))
			{
				RoomModel.UserLobby lobby = coop.RoomInfo.userLobby;

				// the host changes its character (UI_PortalRoomMenu.OnButtonCharaChange): another unit of its party
				server::GameServer.Player hostPlayer = world.Server.State.FindByToken(token);
				string otherUeId = hostPlayer.decks[0].units.First(u => u.odrNo == 1).ueId;
				bool? updated = null;
				coop.UpdateDeck(ulong.Parse(otherUeId), ret => coop.UpdateRoomInfo(ok => updated = ret && ok));
				Assert.True(CoopTestWorld.Pump(() => updated.HasValue));
				Assert.True(updated.Value);
				Assert.Equal(otherUeId, coop.GetLocalClientInfo().equipment.eid);

				// the member gets ready (its decide button): the host may start
				guest.Send(new Coop_Model_ClientStatus { status = (int)CoopManager.ClientStatus.READY, dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters }, ValnetixWebSocket.BROADCAST_ID);
				Assert.True(CoopTestWorld.Pump(() => coop.GetClientInfo(guestId).status == CoopManager.ClientStatus.READY));

				// the host decides (UI_PortalRoomMenu.OnButtonDecide)
				bool? started = null;
				QuestGenerateModel.RequestCoop request = new QuestGenerateModel.RequestCoop { id = lobby.id, questToken = coop.CoopQuestToken };
				coop.StartMatch(request, ret =>
				{
					started = ret;
					if (ret && Singleton<KtbWebSocket>.I.IsConnected())
					{
						coop.SendRoomPacketBroadcast(new Coop_Model_MatchStart(), true, false);
					}
				});
				Assert.True(CoopTestWorld.Pump(() => started.HasValue));
				Assert.True(started.Value);
				Assert.True(coop.IsInGame());
				Assert.Equal(CoopManager.RoomStatus.MATCH, coop.NowStatus);
				Assert.Equal(CoopManager.ClientStatus.START, coop.GetLocalClientInfo().status);
				Assert.Equal(coop.CoopQuestToken, coop.QuestData.qt);
				Assert.NotEmpty(coop.QuestData.stageDatas);

				// the member hears of the start and gets the same quest
				Assert.NotNull(guest.Take<Coop_Model_MatchStart>());
				JsonElement quest = world.Call("ajax/coop/coopgenerate", new { id = lobby.id, questToken = "guest-token" }, guestToken);
				Assert.Equal("guest-token", quest.GetProperty("qt").GetString());
				Assert.Equal(coop.QuestData.stageDatas.Count, quest.GetProperty("stageDatas").GetArrayLength());
			}
		}
	}

	[Fact]
	public void TheHostKicksAMemberWhoIsToldAndLeavesTheRoom()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			world.StartGame();
			CoopManager coop = OpenPortal();

			string guestId, guestToken;
			using (CoopTestMember guest = world.RoomWithGuest(coop, CoopManager.ClientStatus.WAIT, out guestId, out guestToken))
			{

				coop.KickUser(guestId);
				Coop_Model_RoomLeave leave = guest.Take<Coop_Model_RoomLeave>();
				Assert.NotNull(leave);
				Assert.Equal(guestId, leave.token);

				// the host's room has the slot free again
				Assert.True(CoopTestWorld.Pump(() => coop.GetClientInfo(guestId) == null));
				Assert.Equal(RoomModel.SlotInfo.Status.WAITING, coop.SlotList[1].status);
			}
		}
	}

	/// <summary>
	/// What UI_Portal.Open does first: the coop manager forgets any room (and draws a new quest token).
	/// </summary>
	private static CoopManager OpenPortal()
	{
		CoopManager coop = Singleton<CoopManager>.I;
		coop.Clear();
		return coop;
	}
}
