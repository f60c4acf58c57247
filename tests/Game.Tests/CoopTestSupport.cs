// What the coop tests share: the game server stand-in started in the test's process (its room
// socket relay too), players made on it, the game's side (the Common scene's managers that coop
// play uses, signed in as one player) and the other member of a room, played by the test over the
// room socket with the project's own packet classes (the game's singletons allow one client a
// process).
extern alias server;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using GameServerStandIn = server::GameServer;

internal sealed class CoopTestWorld : IDisposable
{
	public GameServerStandIn.RunningServer Server { get; private set; }

	private readonly string dataPath;
	private readonly string oldAppHost;
	private bool stopped;

	public CoopTestWorld()
	{
		Engine.Reset();
		dataPath = Path.Combine(Path.GetTempPath(), "coop-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Engine.DataPath = dataPath;
		Server = GameServerStandIn.Server.Start(0);
		oldAppHost = NetworkManager.APP_HOST;
		NetworkManager.APP_HOST = "http://127.0.0.1:" + Server.Port + "/";
	}

	public void Dispose()
	{
		Engine.Reset();
		StopServer();
		NetworkManager.APP_HOST = oldAppHost;
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}

	/// <summary>
	/// Stops the server (the room server too), as when it goes away.
	/// </summary>
	public void StopServer()
	{
		if (!stopped)
		{
			stopped = true;
			Server.Dispose();
		}
	}

	/// <summary>
	/// Calls a URL of the server stand-in as the player of token; the answer's JSON.
	/// </summary>
	public JsonElement Call(string url, object send, string token)
	{
		string session;
		GameServerStandIn.Reply reply = Server.Api.Call(url, JsonSerializer.Serialize(send), token, out session);
		JsonElement answer = JsonDocument.Parse(JsonSerializer.Serialize(reply, GameServerStandIn.Api.JsonOptions)).RootElement.Clone();
		Assert.Equal(0, answer.GetProperty("error").GetInt32());
		return answer.GetProperty("result");
	}

	/// <summary>
	/// A new player on the server: its session token and user id.
	/// </summary>
	public string NewPlayer(out int userId)
	{
		string token;
		Server.Api.Call("ajax/regist/create", "{}", null, out token);
		userId = Server.State.FindByToken(token).info.id;
		return token;
	}

	/// <summary>
	/// The game's side: the Common scene's managers of coop play, the coop socket with the coop
	/// manager's packet handling registered; signed in as a new player as the intro does (its
	/// session token), the default weapons read as the title does.
	/// </summary>
	public string StartGame()
	{
		GameObject common = new GameObject("Common");
		common.tag = "SceneObject";
		foreach (string name in new[] { "NetworkManager", "GlobalDataManager", "MessageManager", "SoundManager", "ResourceManager", "TimeManager", "EffectManager", "CharacterManager", "ValnetixWebSocket", "CoopManager" })
		{
			GameObject manager = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(name));
			manager.name = name;
			manager.transform.parent = common.transform;
		}

		UserRegisterModel registered = null;
		Singleton<NetworkManager>.I.Request<UserRegisterSendParam, UserRegisterModel>(UserRegisterModel.URL, new UserRegisterSendParam(), ret => registered = ret);
		Assert.True(Pump(() => registered != null));
		Assert.Equal(App.Network.Error.None, registered.Error);
		GlobalDataManager data = Singleton<GlobalDataManager>.I;
		data.m_Player.info = registered.result.userInfo;
		data.m_Player.status = registered.result.userStatus;
		data.m_Player.stockCards = registered.result.cards;
		data.m_Player.stockWeapons = registered.result.weapons;
		data.m_Player.decks = registered.result.decks;
		Assert.Equal(registered.result.userId, data.m_Player.info.id);

		DefaultWeaponModel weapons = null;
		Singleton<NetworkManager>.I.Request(DefaultWeaponModel.URL, (DefaultWeaponModel ret) => weapons = ret);
		Assert.True(Pump(() => weapons != null));
		Assert.Equal(App.Network.Error.None, weapons.Error);
		data.m_Environment.defaultWeapons = weapons.result;
		data.m_Player.RefreshDecks();
		return Singleton<NetworkManager>.I.m_TokenTemp;
	}

	/// <summary>
	/// The host makes a room (UI_PortalSelectMenu.CreateRoom); another player applies to it by its
	/// party number, joins its socket and tells the room its status: that member (its access id
	/// and session token), once the host knows of it.
	/// </summary>
	public CoopTestMember RoomWithGuest(CoopManager coop, CoopManager.ClientStatus status, out string guestId, out string guestToken)
	{
		bool? created = null;
		coop.CreateRoom(1, ret => created = ret);
		Assert.True(Pump(() => created.HasValue) && created.Value);
		RoomModel.UserLobby lobby = coop.RoomInfo.userLobby;
		int guestUserId;
		guestToken = NewPlayer(out guestUserId);
		JsonElement joined = Call("ajax/coop/apply", new { questId = 1, partyNumber = lobby.partyNumber }, guestToken).GetProperty("userLobby");
		string id = guestId = joined.GetProperty("slotInfos")[1].GetProperty("userInfo").GetProperty("token").GetString();
		CoopTestMember guest = new CoopTestMember(lobby.wsHost, guestId, 1);
		Assert.True(guest.Join(lobby.id).positive);
		guest.Send(new Coop_Model_ClientStatus { status = (int)status, dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters }, ValnetixWebSocket.BROADCAST_ID);
		Assert.True(Pump(() => coop.GetClientInfo(id) != null && coop.GetClientInfo(id).status == status));
		return guest;
	}

	/// <summary>
	/// Runs frames (giving the network a moment between them) until done holds; false when it
	/// has not after timeoutMs.
	/// </summary>
	public static bool Pump(Func<bool> done, int timeoutMs = 10000)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!done())
		{
			if (watch.ElapsedMilliseconds > timeoutMs)
			{
				return false;
			}
			Engine.Step();
			Thread.Sleep(1);
		}
		return true;
	}
}

/// <summary>
/// The other member of a room: a socket to the room server, sending and reading the project's
/// packet classes as ValnetixWebSocket puts them on the line.
/// </summary>
internal sealed class CoopTestMember : IDisposable
{
	public string AccessId { get; private set; }

	private readonly ClientWebSocket socket = new ClientWebSocket();
	private readonly BlockingCollection<Coop_Model_Base> inbox = new BlockingCollection<Coop_Model_Base>();
	private readonly List<Coop_Model_Base> kept = new List<Coop_Model_Base>();
	private int sequenceNo;

	public CoopTestMember(string wsHost, string accessId, int slotIndex)
	{
		AccessId = accessId;
		sequenceNo = slotIndex * ValnetixWebSocket.ACK_PREFIX_UNIT;
		socket.ConnectAsync(new Uri(wsHost + "?id=" + accessId), CancellationToken.None).Wait(5000);
		Assert.Equal(WebSocketState.Open, socket.State);
		Task.Run(ReceiveLoop);
	}

	private async Task ReceiveLoop()
	{
		byte[] buffer = new byte[65536];
		MemoryStream message = new MemoryStream();
		try
		{
			while (socket.State == WebSocketState.Open)
			{
				WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					break;
				}
				message.Write(buffer, 0, result.Count);
				if (result.EndOfMessage)
				{
					inbox.Add(ValnetixWebSocket.Unpack(Encoding.UTF8.GetString(message.ToArray())));
					message.SetLength(0);
				}
			}
		}
		catch (Exception)
		{
			// closed
		}
	}

	/// <summary>
	/// Sends model to accessId (a member, ValnetixWebSocket.SERVER_ID or BROADCAST_ID); its number.
	/// </summary>
	public int Send(Coop_Model_Base model, string to, bool promise = true)
	{
		model.from_user_id = AccessId;
		model.to_user_id = to;
		model.sequence_no = ++sequenceNo;
		model.p = promise;
		byte[] bytes = Encoding.UTF8.GetBytes(ValnetixWebSocket.Pack(model, model.GetType()));
		socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
		return model.sequence_no;
	}

	/// <summary>
	/// Sends a packet sent before once more (r = true, the same number), as a resending socket does.
	/// </summary>
	public void Resend(Coop_Model_Base model)
	{
		model.IsResent = true;
		byte[] bytes = Encoding.UTF8.GetBytes(ValnetixWebSocket.Pack(model, model.GetType()));
		socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
	}

	/// <summary>
	/// Acknowledges a promised packet, as the game's socket does.
	/// </summary>
	public void Ack(Coop_Model_Base packet)
	{
		Send(new Coop_Model_ACK { ack = packet.sequence_no, positive = true }, packet.from_user_id, false);
	}

	/// <summary>
	/// The first packet (of those not taken yet) that matches, waiting for it while the game runs
	/// its frames; null when none comes in time. Promised packets taken are acknowledged when ack.
	/// </summary>
	public T Take<T>(Func<T, bool> match = null, bool ack = true, int timeoutMs = 10000) where T : Coop_Model_Base
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (true)
		{
			Coop_Model_Base packet;
			while (inbox.TryTake(out packet))
			{
				kept.Add(packet);
			}
			foreach (Coop_Model_Base candidate in kept)
			{
				T typed = candidate as T;
				if (typed != null && (match == null || match(typed)))
				{
					kept.Remove(candidate);
					if (ack && typed.p)
					{
						Ack(typed);
					}
					return typed;
				}
			}
			if (watch.ElapsedMilliseconds > timeoutMs)
			{
				return null;
			}
			Engine.Step();
			Thread.Sleep(1);
		}
	}

	/// <summary>
	/// Joins the room on the room server, as CoopManager does after create/apply; the server's ack.
	/// </summary>
	public Coop_Model_ACK Join(string roomId)
	{
		int id = Send(new Coop_Model_RoomJoin { roomId = roomId }, ValnetixWebSocket.SERVER_ID);
		return Take<Coop_Model_ACK>(a => a.ack == id);
	}

	public void Dispose()
	{
		try
		{
			if (socket.State == WebSocketState.Open)
			{
				socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(1000);
			}
		}
		catch (Exception)
		{
			// gone already
		}
		socket.Dispose();
	}
}
