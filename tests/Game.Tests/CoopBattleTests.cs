// The coop battle's sync on the stand-ins: a room whose quest has started, the battle's
// pieces made as InGameManager makes them for a coop quest (the user's player, the other member's
// player driven by packets, the stage manager playing), then moves, actions, damage, deaths and
// the stage's state sent by one member and applied by the other. The other member is played by
// the test over the room server's socket.
using System;
using System.Text.Json;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class CoopBattleTests
{
	[Fact]
	public void InTheBattleTheMembersMovesActionsDamageAndDeathComeInAndTheHostsGoOut()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			world.StartGame();
			CoopManager coop = Singleton<CoopManager>.I;
			coop.Clear();

			// the host's room, a member in it, the quest started (as in the room menu)
			string guestId, guestToken;
			using (CoopTestMember guest = world.RoomWithGuest(coop, CoopManager.ClientStatus.READY, out guestId, out guestToken))
			{
				bool? started = null;
				coop.StartMatch(new QuestGenerateModel.RequestCoop { id = coop.RoomInfo.userLobby.id, questToken = coop.CoopQuestToken }, ret => started = ret);
				Assert.True(CoopTestWorld.Pump(() => started.HasValue) && started.Value);

				Player user;
				Player member;
				StageManager stage = MakeBattle(coop, out user, out member);
				Assert.Equal(10000, stage.GetStageObjectId(user));
				Assert.Equal(10001, stage.GetStageObjectId(member));
				Assert.True(user.IsOriginal);
				Assert.True(member.IsPuppet);

				// the member moves: its player here moves
				guest.Send(new Coop_Model_PlayerMove { Direction = Vector3.forward, Speed = 2.0f, dest_object_id = 10001 }, ValnetixWebSocket.BROADCAST_ID, false);
				Assert.True(CoopTestWorld.Pump(() => member.StateContext.CurrentState is PlayerStateMove));
				Assert.Equal(Vector3.forward, ((PlayerStateMove)member.StateContext.CurrentState).Direction);

				// the member's player acts
				guest.Send(new Coop_Model_PlayerAction { SkillId = 10000001, dest_object_id = 10001 }, ValnetixWebSocket.BROADCAST_ID, false);
				Assert.True(CoopTestWorld.Pump(() => member.StateContext.CurrentState is PlayerStateAction));
				Assert.Equal(10000001, ((PlayerStateAction)member.StateContext.CurrentState).SkillId);

				// the member's player is knocked back by a hit
				guest.Send(new Coop_Model_CharacterDamage { MoveSpeed = 4.0f, MoveTime = 0.5f, MoveDirection = Vector3.left, dest_object_id = 10001 }, ValnetixWebSocket.BROADCAST_ID, false);
				Assert.True(CoopTestWorld.Pump(() => member.StateContext.CurrentState is CharacterStateDamage));
				Assert.Equal(Vector3.left, ((CharacterStateDamage)member.StateContext.CurrentState).moveDirection);

				// and it dies
				guest.Send(new Coop_Model_CharacterDead { dest_object_id = 10001 }, ValnetixWebSocket.BROADCAST_ID, false);
				Assert.True(CoopTestWorld.Pump(() => member.StateContext.CurrentState is CharacterStateDead));

				// the user's player moves: the member hears of it
				PlayerStateMove move = new PlayerStateMove(user);
				move.Setup(3.0f, Vector3.right);
				user.StateContext.SetState(move);
				Coop_Model_PlayerMove moved = guest.Take<Coop_Model_PlayerMove>(m => m.dest_object_id == 10000);
				Assert.NotNull(moved);
				Assert.Equal(3.0f, moved.Speed);
				Assert.Equal(Vector3.right, moved.Direction);

				// the host's stage state goes to the member (to the stage manager there)
				stage.StateContext.SetState(new StageManagerStatePlaying(stage));
				Coop_Model_StageManagerPlaying playing = guest.Take<Coop_Model_StageManagerPlaying>();
				Assert.NotNull(playing);
				Assert.Equal((int)StageObject.SpecialTargetId.AllStageObjects, playing.dest_object_id);
			}
		}
	}

	[Fact]
	public void AMemberFollowsTheHostsStageAndPlaysOnWithTheAIWhenTheHostIsGone()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			world.StartGame();
			CoopManager coop = Singleton<CoopManager>.I;
			coop.Clear();

			Player hostPlayer;

			// the test's member hosts; the game joins, and the quest starts on the host's word
			int hostUserId;
			string hostToken = world.NewPlayer(out hostUserId);
			string hostId = Guid.NewGuid().ToString("N");
			JsonElement lobby = world.Call("ajax/coop/create", new { questId = 1, token = hostId }, hostToken).GetProperty("userLobby");
			string roomId = lobby.GetProperty("id").GetString();
			using (CoopTestMember host = new CoopTestMember(lobby.GetProperty("wsHost").GetString(), hostId, 0))
			{
				Assert.True(host.Join(roomId).positive);
				bool? joined = null;
				coop.JoinRoom(1, lobby.GetProperty("partyNumber").GetString(), RoomModel.SlotInfo.Status.WAITING, ret => joined = ret);
				Assert.True(CoopTestWorld.Pump(() => joined.HasValue) && joined.Value);
				world.Call("ajax/coop/coopgenerate", new { id = roomId, questToken = "host-token" }, hostToken);
				host.Send(new Coop_Model_MatchStart { dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters }, ValnetixWebSocket.BROADCAST_ID);
				Assert.True(CoopTestWorld.Pump(() => coop.IsInGame()));
				Assert.NotNull(coop.QuestData);

				Player user;
				StageManager stage = MakeBattle(coop, out user, out hostPlayer);
				Player other = hostPlayer;
				Assert.Equal(1, coop.GetLocalClientInfo().slotIndex);

				Assert.Equal(10000, stage.GetStageObjectId(other));
				Assert.Equal(10001, stage.GetStageObjectId(user));

				// the host's stage states come in and are applied here
				host.Send(new Coop_Model_StageManagerContinue { dest_object_id = (int)StageObject.SpecialTargetId.AllStageObjects }, ValnetixWebSocket.BROADCAST_ID, false);
				Assert.True(CoopTestWorld.Pump(() => stage.StateContext.CurrentState is StageManagerStateContinue));
				host.Send(new Coop_Model_StageManagerPlaying { dest_object_id = (int)StageObject.SpecialTargetId.AllStageObjects }, ValnetixWebSocket.BROADCAST_ID, false);
				Assert.True(CoopTestWorld.Pump(() => stage.StateContext.CurrentState is StageManagerStatePlaying));

				// the host's player moves here
				host.Send(new Coop_Model_PlayerMove { Direction = Vector3.back, Speed = 1.0f, dest_object_id = 10000 }, ValnetixWebSocket.BROADCAST_ID, false);
				Assert.True(CoopTestWorld.Pump(() => other.StateContext.CurrentState is PlayerStateMove));

				// a member's own stage state is not sent: the host's word goes
				stage.StateContext.SetState(new StageManagerStatePlaying(stage));
				Assert.Null(host.Take<Coop_Model_StageManagerPlaying>(timeoutMs: 300));
			}

			// the host's connection ends: the room server says so; the game plays on alone, the host's
			// player taken over by the AI
			Assert.True(CoopTestWorld.Pump(() => coop.GetClientInfo(hostId).status == CoopManager.ClientStatus.LEAVE));
			Assert.False(Singleton<ValnetixWebSocket>.I.IsConnected());
			Assert.IsType<FriendAIController>(hostPlayer.controller);
			Assert.True(hostPlayer.IsStandalone);
		}
	}

	/// <summary>
	/// The battle's pieces for the started room, as InGameManager makes them for a coop quest: the
	/// quest's tables, the in-game manager, the stage manager (playing; its own updates off) and the
	/// players, in slot order: the user's (ORIGINAL; a controller that takes no input, the test
	/// moves it) and the other member's (PUPPET, moved by its packets).
	/// </summary>
	private static StageManager MakeBattle(CoopManager coop, out Player user, out Player other)
	{
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_CurrentGeneratedQuest = coop.QuestData;
		data.m_Helper = coop.GetLocalClientInfo().UnitParam;
		ActionSkillTable.Setup(coop.QuestData);
		AttackTable.Setup(coop.QuestData);
		UnityEngine.Object.Instantiate(Resources.Load("UIManager"));

		InGameManager inGame = new GameObject("InGame").AddComponent<InGameManager>();
		inGame.enabled = false;
		inGame.players = new Player[5];

		StageManager stage = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/StageManager"))).GetComponent<StageManager>();
		stage.StateContext.SetState(new StageManagerStatePlaying(stage), false);

		CharacterManager characters = Singleton<CharacterManager>.I;
		Player[] players = new Player[2];
		foreach (int slot in new[] { 0, 1 })
		{
			CoopManager.ClientInfo info = coop.SlotList[slot].clientInfo;
			if (info.accessId == coop.GetLocalAccessId())
			{
				Player player = (Player)characters.PopUserPlayer<NetworkController>(info.UnitParam, Vector3.zero, Quaternion.identity);
				player.CoopMode = StageObject.CoopModeType.ORIGINAL;
				characters.myChara = player;
				players[slot] = player;
			}
			else
			{
				Player player = (Player)characters.PopUserPlayer<NetworkController>(info.UnitParam, Vector3.one, Quaternion.identity);
				player.StateContext = new StateContext<Player>();
				player.Idle();
				player.CoopMode = StageObject.CoopModeType.PUPPET;
				players[slot] = player;
			}
			// the stand-in's physics has no ground to stand on
			players[slot].IsGravity = false;
			inGame.players[slot] = players[slot];
		}
		user = (Player)characters.myChara;
		other = players[0] == user ? players[1] : players[0];
		CoopTestWorld.Pump(() => false, 100);
		return stage;
	}
}
