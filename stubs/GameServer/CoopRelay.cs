/*
 * Stand-in for the game's coop room server: the WebSocket at /coop/ws (the rooms' wsHost, on this
 * server's own address) that relays the coop packets among the members of a room.
 * A member connects with ?id=<access id> (the token of its slot). A message is the text
 * {"p": promise, "m": packet} of the client's ValnetixWebSocket; the packet's c is its
 * PACKET_TYPE, to_user_id names a member's access id, every other member of the room (Broadcast)
 * or this server (ServerId). Packets for members are passed on as they are; the members
 * acknowledge promised packets themselves, the relay only where nobody could: a promised
 * broadcast that reaches no one gets a positive ACK, a promised packet for a member who is not
 * connected a negative one. Packets for the server: HEARTBEAT (answered with one), ROOM_JOIN
 * (ACK positive when the sender is a member of that room), ROOM_STATUS_REQUEST (answered with
 * ROOM_STATUS_RESPONSE: the access ids connected to the room), ROOM_KICK (the host's: the member
 * leaves the waiting room; ROOM_LEAVE goes to all). When a member's connection ends, the others
 * get ROOM_LEAVE (token = its access id), and a member of a waiting room leaves it (the host's
 * leaving cancels it); a started or cancelled room is dropped when its last connection ends.
 * The server's own packets come from ServerId to the COOP_MANAGER_ID object (1000).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace GameServer
{
	public static partial class Server
	{
		static partial void Configure(WebApplication app, Api api)
		{
			CoopRelay relay = new CoopRelay(api.State, app);
			api.CoopRelay = relay;
			app.Lifetime.ApplicationStopping.Register(relay.AbortAll);
			app.UseWebSockets();
			app.MapGet(CoopRelay.Path, (RequestDelegate)(context => relay.Accept(context)));
		}
	}

	public sealed class CoopRelay
	{
		public const string Path = "/coop/ws";
		public const string ServerId = "                                ";
		public const string Broadcast = "@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@";
		public const int CoopManagerId = 1000;	// Coop_Model_Base.DEST_OBJECT_ID.COOP_MANAGER_ID

		private sealed class Connection
		{
			public string accessId;
			public string roomId;
			public WebSocket socket;
			public readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
		}

		private readonly State state;
		private readonly WebApplication app;
		private readonly List<Connection> connections = new List<Connection>();
		private string address;
		private int serverSequenceNo;

		public CoopRelay(State state, WebApplication app)
		{
			this.state = state;
			this.app = app;
		}

		/// <summary>
		/// ws://127.0.0.1:port/coop/ws of this server.
		/// </summary>
		public string Address
		{
			get
			{
				if (address == null)
				{
					IServerAddressesFeature addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>();
					address = "ws://127.0.0.1:" + new Uri(addresses.Addresses.First()).Port + Path;
				}
				return address;
			}
		}

		/// <summary>
		/// The address on the port of the setting (for an Api that runs without a started server).
		/// </summary>
		public static string DefaultAddress()
		{
			int port;
			string setting = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (string.IsNullOrEmpty(setting) || !int.TryParse(setting, out port))
			{
				port = Server.DefaultPort;
			}
			return "ws://127.0.0.1:" + port + Path;
		}

		/// <summary>
		/// Drops every connection (the server stops: the members see the room server gone).
		/// </summary>
		public void AbortAll()
		{
			lock (state)
			{
				foreach (Connection connection in connections)
				{
					connection.socket.Abort();
				}
			}
		}

		public async Task Accept(HttpContext context)
		{
			if (!context.WebSockets.IsWebSocketRequest)
			{
				context.Response.StatusCode = StatusCodes.Status400BadRequest;
				return;
			}
			string accessId = context.Request.Query["id"];
			if (string.IsNullOrEmpty(accessId))
			{
				context.Response.StatusCode = StatusCodes.Status400BadRequest;
				return;
			}

			WebSocket socket = await context.WebSockets.AcceptWebSocketAsync();
			Connection connection = new Connection { accessId = accessId, socket = socket };
			lock (state)
			{
				CoopRoom room = state.FindCoopRoomOfMember(accessId);
				connection.roomId = room == null ? null : room.id;
				connections.Add(connection);
			}

			try
			{
				byte[] buffer = new byte[8192];
				MemoryStream message = new MemoryStream();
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
						string text = Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length);
						message.SetLength(0);
						await Send(Handle(connection, text));
					}
				}
			}
			catch (Exception)
			{
				// the member's connection broke
			}

			await Send(Closed(connection));
			try
			{
				if (socket.State == WebSocketState.Open || socket.State == WebSocketState.CloseReceived)
				{
					await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
				}
			}
			catch (Exception)
			{
				// gone already
			}
			socket.Dispose();
		}

		/// <summary>
		/// The messages a message from the connection makes (to whom, what).
		/// </summary>
		private List<KeyValuePair<Connection, string>> Handle(Connection from, string text)
		{
			List<KeyValuePair<Connection, string>> sends = new List<KeyValuePair<Connection, string>>();
			JsonElement packet;
			bool promise;
			int type;
			string to;
			int sequenceNo;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(text))
				{
					JsonElement root = document.RootElement;
					JsonElement value;
					promise = root.TryGetProperty("p", out value) && value.ValueKind == JsonValueKind.True;
					packet = root.GetProperty("m").Clone();
					type = packet.TryGetProperty("c", out value) ? value.GetInt32() : 0;
					to = packet.TryGetProperty("to_user_id", out value) ? value.GetString() : null;
					sequenceNo = packet.TryGetProperty("sequence_no", out value) ? value.GetInt32() : 0;
				}
			}
			catch (Exception)
			{
				return sends;	// not a packet
			}

			lock (state)
			{
				if (to == ServerId)
				{
					HandleServerPacket(from, (PACKET_TYPE)type, packet, promise, sequenceNo, sends);
				}
				else if (to == Broadcast)
				{
					List<Connection> others = connections.Where(c => c != from && c.roomId != null && c.roomId == from.roomId).ToList();
					foreach (Connection other in others)
					{
						sends.Add(new KeyValuePair<Connection, string>(other, text));
					}
					if (promise && others.Count == 0)
					{
						sends.Add(new KeyValuePair<Connection, string>(from, Ack(from, sequenceNo, true)));
					}
				}
				else
				{
					Connection target = connections.FirstOrDefault(c => c.accessId == to && c.roomId != null && c.roomId == from.roomId);
					if (target != null)
					{
						sends.Add(new KeyValuePair<Connection, string>(target, text));
					}
					else if (promise)
					{
						sends.Add(new KeyValuePair<Connection, string>(from, Ack(from, sequenceNo, false)));
					}
				}
			}
			return sends;
		}

		private void HandleServerPacket(Connection from, PACKET_TYPE type, JsonElement packet, bool promise, int sequenceNo, List<KeyValuePair<Connection, string>> sends)
		{
			JsonElement value;
			bool positive = true;
			CoopRoom room = null;
			if (from.roomId != null)
			{
				state.CoopRooms.TryGetValue(from.roomId, out room);
			}

			switch (type)
			{
			case PACKET_TYPE.HEARTBEAT:
				sends.Add(new KeyValuePair<Connection, string>(from, Packet(from.accessId, PACKET_TYPE.HEARTBEAT, -1, null)));
				return;
			case PACKET_TYPE.ROOM_JOIN:
			{
				string roomId = packet.TryGetProperty("roomId", out value) ? value.GetString() : null;
				CoopRoom joining;
				positive = roomId != null && state.CoopRooms.TryGetValue(roomId, out joining)
					&& joining.status != CoopRoom.Canceled && joining.FindMember(from.accessId) != null;
				if (positive)
				{
					from.roomId = roomId;
				}
				break;
			}
			case PACKET_TYPE.ROOM_STATUS_REQUEST:
			{
				List<string> ids = connections.Where(c => c.roomId != null && c.roomId == from.roomId).Select(c => c.accessId).ToList();
				sends.Add(new KeyValuePair<Connection, string>(from, Packet(from.accessId, PACKET_TYPE.ROOM_STATUS_RESPONSE, CoopManagerId,
					new Dictionary<string, object> { { "ids", ids } })));
				break;
			}
			case PACKET_TYPE.ROOM_KICK:
			{
				string token = packet.TryGetProperty("token", out value) ? value.GetString() : null;
				CoopMember host = room == null ? null : room.FindMember(from.accessId);
				CoopMember kicked = room == null ? null : room.FindMember(token);
				positive = host != null && kicked != null && kicked != host && host.player.info.id == room.hostUserId && room.status == CoopRoom.Waiting;
				if (positive)
				{
					room.Remove(kicked);
					foreach (Connection member in connections.Where(c => c.roomId == room.id))
					{
						sends.Add(new KeyValuePair<Connection, string>(member, RoomLeave(member, token)));
					}
				}
				break;
			}
			default:
				return;	// an ACK of a server packet, or nothing for the server
			}

			if (promise)
			{
				sends.Add(new KeyValuePair<Connection, string>(from, Ack(from, sequenceNo, positive)));
			}
		}

		/// <summary>
		/// The member's connection ended: it leaves (see the top), the others hear of it.
		/// </summary>
		private List<KeyValuePair<Connection, string>> Closed(Connection connection)
		{
			List<KeyValuePair<Connection, string>> sends = new List<KeyValuePair<Connection, string>>();
			lock (state)
			{
				connections.Remove(connection);
				CoopRoom room;
				if (connection.roomId == null || !state.CoopRooms.TryGetValue(connection.roomId, out room))
				{
					return sends;
				}
				// the same member connected again: nothing ended
				if (connections.Any(c => c.accessId == connection.accessId))
				{
					return sends;
				}

				CoopMember member = room.FindMember(connection.accessId);
				if (member != null && room.status == CoopRoom.Waiting)
				{
					room.Remove(member);
				}
				List<Connection> others = connections.Where(c => c.roomId == room.id).ToList();
				if (member != null)
				{
					foreach (Connection other in others)
					{
						sends.Add(new KeyValuePair<Connection, string>(other, RoomLeave(other, connection.accessId)));
					}
				}
				if (others.Count == 0 && room.status != CoopRoom.Waiting)
				{
					state.CoopRooms.Remove(room.id);
				}
			}
			return sends;
		}

		private async Task Send(List<KeyValuePair<Connection, string>> sends)
		{
			foreach (KeyValuePair<Connection, string> send in sends)
			{
				Connection to = send.Key;
				byte[] bytes = Encoding.UTF8.GetBytes(send.Value);
				await to.sendLock.WaitAsync();
				try
				{
					if (to.socket.State == WebSocketState.Open)
					{
						await to.socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
					}
				}
				catch (Exception)
				{
					// its own loop sees the broken connection
				}
				finally
				{
					to.sendLock.Release();
				}
			}
		}

		private string Ack(Connection to, int sequenceNo, bool positive)
		{
			return Packet(to.accessId, PACKET_TYPE.ACK, -1, new Dictionary<string, object> { { "ack", sequenceNo }, { "positive", positive } });
		}

		private string RoomLeave(Connection to, string token)
		{
			return Packet(to.accessId, PACKET_TYPE.ROOM_LEAVE, CoopManagerId, new Dictionary<string, object> { { "token", token } });
		}

		/// <summary>
		/// A packet of the server (never promised) as the message text.
		/// </summary>
		private string Packet(string to, PACKET_TYPE type, int destinationId, Dictionary<string, object> fields)
		{
			Dictionary<string, object> packet = new Dictionary<string, object>
			{
				{ "from_user_id", ServerId },
				{ "to_user_id", to },
				{ "sequence_no", Interlocked.Increment(ref serverSequenceNo) },
				{ "id", destinationId },
				{ "c", (int)type },
			};
			if (fields != null)
			{
				foreach (KeyValuePair<string, object> field in fields)
				{
					packet[field.Key] = field.Value;
				}
			}
			return JsonSerializer.Serialize(new Dictionary<string, object> { { "p", false }, { "m", packet } });
		}
	}
}
