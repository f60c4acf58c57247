// The coop packet rules: every packet kind goes on the line and reads back as its own class with
// its values; a promised packet whose ack does not come is sent again and then given up; a packet
// sent again is handed on once; a member who leaves is reported to the others and leaves the
// waiting room.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Xunit;
using PACKET_TYPE = Coop_Model_Base.PACKET_TYPE;

[Collection("Engine")]
public class CoopPacketTests
{
	[Fact]
	public void EveryPacketKindSerialisesAndReadsBackAsItsOwnClass()
	{
		Engine.Reset();
		// Each concrete class with a public parameterless constructor that can stand as a
		// Coop_Model_Base, the base class itself included, since IsAssignableFrom holds for a type
		// and itself.
		List<Type> classes = typeof(Coop_Model_Base).Assembly.GetTypes()
			.Where(t => typeof(Coop_Model_Base).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
			.ToList();
		// Maps each packet_type that a freshly built packet reports to its class, so two classes
		// that share one kind fail the test.
		Dictionary<PACKET_TYPE, Type> kinds = new Dictionary<PACKET_TYPE, Type>();
		// The base class is left out here because its blank instance carries no kind of its own;
		// it is given HEARTBEAT only in the round trip below.
		foreach (Type type in classes.Where(t => t != typeof(Coop_Model_Base)))
		{
			Coop_Model_Base blank = (Coop_Model_Base)Activator.CreateInstance(type);
			// The message is built before the assignment, and the ternary keeps the lookup from
			// throwing when there is no clash.
			Assert.False(kinds.ContainsKey(blank.packet_type), type.Name + " has the packet type of " + (kinds.ContainsKey(blank.packet_type) ? kinds[blank.packet_type].Name : ""));
			kinds[blank.packet_type] = type;
		}
		// every kind but the heartbeat (a bare Coop_Model_Base) has its class
		foreach (PACKET_TYPE kind in Enum.GetValues(typeof(PACKET_TYPE)))
		{
			Assert.True(kind == PACKET_TYPE.HEARTBEAT || kinds.ContainsKey(kind), "no class for " + kind);
		}

		// The seed rises with every value set, so no two fields or properties of a packet hold the
		// same sample. A class with two int fields gets 1 and 2, so a swapped or misread field
		// shows.
		int seed = 1;
		foreach (Type type in classes)
		{
			Coop_Model_Base packet = (Coop_Model_Base)Activator.CreateInstance(type);
			if (type == typeof(Coop_Model_Base))
			{
				packet.packet_type = PACKET_TYPE.HEARTBEAT;
			}
			foreach (FieldInfo field in Fields(type))
			{
				field.SetValue(packet, Sample(field.FieldType, seed++));
			}
			foreach (PropertyInfo property in Properties(type))
			{
				property.SetValue(packet, Sample(property.PropertyType, seed++));
			}
			// The header values are set after both loops, so they hold these values whatever
			// Sample gave earlier. Because p follows the seed's parity, the classes between them
			// put both true and false on the line.
			packet.from_user_id = "from" + seed;
			packet.to_user_id = "to" + seed;
			packet.sequence_no = seed;
			packet.dest_object_id = 10000 + seed;
			packet.p = (seed % 2) == 0;

			// Unpack gets only the text, so it must find the class from what Pack wrote.
			Coop_Model_Base read = ValnetixWebSocket.Unpack(ValnetixWebSocket.Pack(packet, type));

			Assert.Equal(type, read.GetType());
			Assert.Equal(packet.packet_type, read.packet_type);
			Assert.Equal(packet.p, read.p);
			Assert.Equal(packet.from_user_id, read.from_user_id);
			Assert.Equal(packet.to_user_id, read.to_user_id);
			Assert.Equal(packet.sequence_no, read.sequence_no);
			Assert.Equal(packet.dest_object_id, read.dest_object_id);
			foreach (FieldInfo field in Fields(type))
			{
				// Values are compared as serialised JSON text, so lists and Vector3 values are
				// compared by content rather than by reference.
				Assert.True(JSONSerializer.Serialize(field.GetValue(packet), field.FieldType) == JSONSerializer.Serialize(field.GetValue(read), field.FieldType),
					type.Name + "." + field.Name + " does not read back");
			}
			foreach (PropertyInfo property in Properties(type))
			{
				Assert.True(JSONSerializer.Serialize(property.GetValue(packet), property.PropertyType) == JSONSerializer.Serialize(property.GetValue(read), property.PropertyType),
					type.Name + "." + property.Name + " does not read back");
			}
		}
	}

	/// <summary>
	/// The packet's own data: its public fields (the properties of the packets are views of them).
	/// </summary>
	private static IEnumerable<FieldInfo> Fields(Type type)
	{
		// Read-only fields are left out because a blank packet sets them and SetValue could not
		// write them.
		return type.GetFields(BindingFlags.Instance | BindingFlags.Public)
			.Where(f => f.Name != "c" && f.Name != "id" && !f.IsInitOnly);
	}

	/// <summary>
	/// The packet's values as its users set them: the public properties of a value type, strings,
	/// lists (HateMap is of stage objects, read off the stage).
	/// </summary>
	private static IEnumerable<PropertyInfo> Properties(Type type)
	{
		// Only writable properties of the kinds Sample can fill are taken. Those declared on
		// Coop_Model_Base are skipped because the header is set directly.
		return type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
			.Where(p => p.CanRead && p.CanWrite && p.GetSetMethod() != null && p.DeclaringType != typeof(Coop_Model_Base)
				&& (p.PropertyType.IsEnum || p.PropertyType.IsPrimitive || p.PropertyType == typeof(string) || p.PropertyType == typeof(Vector3)
					|| (p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(List<>))));
	}

	/// <summary>
	/// Gives every value a non-default sample, so a value that is lost would read back as a default
	/// and fail. Enums get 1, bools get true and floats get seed + 0.5 (seed 3 gives 3.5f, which is
	/// exact in binary). A type with no case throws, so a new field type fails the test instead of
	/// being skipped.
	/// </summary>
	private static object Sample(Type type, int seed)
	{
		if (type.IsEnum) return Enum.ToObject(type, 1);
		if (type == typeof(int)) return seed;
		if (type == typeof(float)) return seed + 0.5f;
		if (type == typeof(bool)) return true;
		if (type == typeof(string)) return "s" + seed;
		if (type == typeof(Vector3)) return new Vector3(seed, seed + 1, seed + 2);
		if (type == typeof(Quaternion)) return new Quaternion(0.5f, 0.5f, 0.5f, 0.5f);
		if (type == typeof(List<int>)) return new List<int> { seed, seed + 1 };
		if (type == typeof(List<float>)) return new List<float> { seed + 0.25f };
		if (type == typeof(List<string>)) return new List<string> { "a" + seed, "b" + seed };
		if (type == typeof(List<Vector3>)) return new List<Vector3> { new Vector3(seed, 0, 1), new Vector3(2, seed, 3) };
		throw new InvalidOperationException("no sample of " + type);
	}

	[Fact]
	public void APromisedPacketWhoseAckDoesNotComeIsSentAgainThenGivenUp()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			string wsHost;
			string hostId;
			string guestId;
			string roomId;
			MakeRoom(world, out wsHost, out roomId, out hostId, out guestId);
			ValnetixWebSocket socket = new GameObject("ValnetixWebSocket").AddComponent<ValnetixWebSocket>();
			// With a 0.1 s interval and two resends, the guest should see the packet three times
			// in all before the socket gives up.
			socket.resendInterval = 0.1f;
			socket.maxResendCount = 2;
			socket.Connect(wsHost, hostId, 0);
			Assert.True(socket.IsConnected());

			using (CoopTestMember guest = new CoopTestMember(wsHost, guestId, 1))
			{
				Assert.True(guest.Join(roomId).positive);

				bool gaveUp = false;
				// The callback receives a null ack when the socket gives up, and the ack itself
				// when one comes.
				int id = socket.Send(new Coop_Model_ClientInfo { message = "hello", dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters }, typeof(Coop_Model_ClientInfo), guestId, true,
					ack => { gaveUp = (ack == null); return true; });
				// A promised send stays incomplete until it is acked or given up.
				Assert.False(socket.IsCompleteSend(id));

				// ack: false keeps the guest silent, so the host's socket has to resend.
				Coop_Model_ClientInfo first = guest.Take<Coop_Model_ClientInfo>(ack: false);
				Assert.Equal("hello", first.message);
				Assert.False(first.IsResent);
				Assert.True(first.p);
				for (int i = 0; i < 2; i++)
				{
					Coop_Model_ClientInfo again = guest.Take<Coop_Model_ClientInfo>(ack: false);
					Assert.True(again.IsResent);
					// A resent copy keeps the number that Send returned.
					Assert.Equal(id, again.sequence_no);
				}
				Assert.True(CoopTestWorld.Pump(() => gaveUp));
				Assert.True(socket.IsCompleteSend(id));
				// After giving up, no further copy arrives within 300 ms.
				Assert.Null(guest.Take<Coop_Model_ClientInfo>(ack: false, timeoutMs: 300));

				// an ack that does come ends the sending
				Coop_Model_ACK got = null;
				// Here Take acks by default, so the host's socket gets a positive ack for this
				// number.
				id = socket.Send(new Coop_Model_ClientStatus { status = 2, dest_object_id = (int)StageObject.SpecialTargetId.AllRoomCharacters }, typeof(Coop_Model_ClientStatus), ValnetixWebSocket.BROADCAST_ID, true,
					ack => { got = ack; return true; });
				Assert.NotNull(guest.Take<Coop_Model_ClientStatus>(s => s.sequence_no == id));
				Assert.True(CoopTestWorld.Pump(() => got != null));
				Assert.True(got.positive);
				Assert.True(socket.IsCompleteSend(id));
			}
		}
	}

	[Fact]
	public void APacketSentAgainIsHandedOnOnceAndAckedEachTime()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			string wsHost;
			string hostId;
			string guestId;
			string roomId;
			MakeRoom(world, out wsHost, out roomId, out hostId, out guestId);
			ValnetixWebSocket socket = new GameObject("ValnetixWebSocket").AddComponent<ValnetixWebSocket>();
			List<Coop_Model_Base> received = new List<Coop_Model_Base>();
			// Records every packet the socket hands on, so a duplicate delivery would show in the
			// count.
			socket.ReceivePacketAction += received.Add;
			socket.Connect(wsHost, hostId, 0);

			using (CoopTestMember guest = new CoopTestMember(wsHost, guestId, 1))
			{
				Assert.True(guest.Join(roomId).positive);
				Coop_Model_Position position = new Coop_Model_Position { position = new Vector3(1, 2, 3), direction = 90, dest_object_id = 10001 };
				int id = guest.Send(position, hostId);
				Assert.NotNull(guest.Take<Coop_Model_ACK>(a => a.ack == id && a.positive));
				// The same packet with the same number, now marked as resent.
				guest.Resend(position);
				// The resent copy is acked again although it is not handed on again.
				Assert.NotNull(guest.Take<Coop_Model_ACK>(a => a.ack == id && a.positive));
				// The condition never holds, so this only runs frames for 200 ms, giving a second
				// delivery time to show.
				CoopTestWorld.Pump(() => false, 200);

				// Exactly one packet was handed on.
				Coop_Model_Position got = Assert.IsType<Coop_Model_Position>(Assert.Single(received));
				Assert.Equal(new Vector3(1, 2, 3), got.position);
				Assert.Equal(guestId, got.from_user_id);
				Assert.Equal(10001, got.dest_object_id);
			}
		}
	}

	[Fact]
	public void AMemberWhoLeavesIsReportedToTheOthersAndLeavesTheWaitingRoom()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			string wsHost;
			string hostId;
			string guestId;
			string roomId;
			string hostToken = MakeRoom(world, out wsHost, out roomId, out hostId, out guestId);
			ValnetixWebSocket socket = new GameObject("ValnetixWebSocket").AddComponent<ValnetixWebSocket>();
			List<Coop_Model_Base> received = new List<Coop_Model_Base>();
			socket.ReceivePacketAction += received.Add;
			bool disconnected = false;
			socket.HeartbeatDisconnected += (sender, e) => disconnected = true;
			socket.Connect(wsHost, hostId, 0);

			CoopTestMember guest = new CoopTestMember(wsHost, guestId, 1);
			Assert.True(guest.Join(roomId).positive);
			// Disposing closes the guest's socket without a leave packet, so the room server has
			// to notice the close itself.
			guest.Dispose();

			Assert.True(CoopTestWorld.Pump(() => received.Count > 0));
			Coop_Model_RoomLeave leave = Assert.IsType<Coop_Model_RoomLeave>(received[0]);
			// The leave packet's token carries the access id of the member who left.
			Assert.Equal(guestId, leave.token);
			Assert.Equal(ValnetixWebSocket.SERVER_ID, leave.from_user_id);
			Assert.Equal((int)StageObject.SpecialTargetId.AllRoomCharacters, leave.dest_object_id);

			// Reads the room back from the server with the host's session token.
			JsonElement slots = world.Call("ajax/coop/server", new { id = roomId }, hostToken).GetProperty("userLobby").GetProperty("slotInfos");
			// The host keeps slot 0, and slot 1 is back to WAITING.
			Assert.Equal((int)RoomModel.SlotInfo.Status.APPLIED, slots[0].GetProperty("status").GetInt32());
			Assert.Equal((int)RoomModel.SlotInfo.Status.WAITING, slots[1].GetProperty("status").GetInt32());
			// The departure of another member does not count as a lost connection for the host.
			Assert.False(disconnected);
			Assert.True(socket.IsConnected());
		}
	}

	[Fact]
	public void WhenTheRoomServerIsGoneTheSocketSaysSo()
	{
		using (CoopTestWorld world = new CoopTestWorld())
		{
			string wsHost;
			string hostId;
			string guestId;
			string roomId;
			MakeRoom(world, out wsHost, out roomId, out hostId, out guestId);
			ValnetixWebSocket socket = new GameObject("ValnetixWebSocket").AddComponent<ValnetixWebSocket>();
			// Heartbeats go out every 0.1 s and time out after 2 s.
			socket.heartbeatInterval = 0.1f;
			socket.heartbeatTimeout = 2.0f;
			bool disconnected = false;
			socket.HeartbeatDisconnected += (sender, e) => disconnected = true;
			socket.Connect(wsHost, hostId, 0);

			// the server answers the heartbeats
			CoopTestWorld.Pump(() => disconnected, 2500);
			// 2.5 s of frames is longer than the timeout, so staying connected shows that the
			// heartbeats were answered.
			Assert.False(disconnected);
			Assert.True(socket.IsConnected());

			// Stopping the server also ends the room socket relay, so the heartbeats go
			// unanswered.
			world.StopServer();
			Assert.True(CoopTestWorld.Pump(() => disconnected));
			Assert.False(socket.IsConnected());
		}
	}

	/// <summary>
	/// A waiting room made on the server: a host and a guest (players of their own), their access
	/// ids; the host's session token.
	/// </summary>
	private static string MakeRoom(CoopTestWorld world, out string wsHost, out string roomId, out string hostId, out string guestId)
	{
		int userId;
		// Both calls write the same local; the user ids are not needed here.
		string hostToken = world.NewPlayer(out userId);
		string guestToken = world.NewPlayer(out userId);
		// The host's access id is a fresh GUID with its dashes removed, given to the server as the
		// room's token.
		hostId = Guid.NewGuid().ToString("N");
		JsonElement lobby = world.Call("ajax/coop/create", new { questId = 1, token = hostId }, hostToken).GetProperty("userLobby");
		roomId = lobby.GetProperty("id").GetString();
		wsHost = lobby.GetProperty("wsHost").GetString();
		// The room socket must be on the server that this world started.
		Assert.Equal("ws://127.0.0.1:" + world.Server.Port + "/coop/ws", wsHost);
		JsonElement joined = world.Call("ajax/coop/apply", new { questId = 1, partyNumber = lobby.GetProperty("partyNumber").GetString() }, guestToken).GetProperty("userLobby");
		// The guest's access id is read from slot 1 of the server's answer to its apply.
		guestId = joined.GetProperty("slotInfos")[1].GetProperty("userInfo").GetProperty("token").GetString();
		// The host's session token is returned for later calls made as the host.
		return hostToken;
	}
}
