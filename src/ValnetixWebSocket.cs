using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The coop socket (placed in the Common scene): carries the Coop_Model_* packets between the
/// members of a room over the room server's WebSocket (KtbWebSocket).
/// A packet goes as the text {"p": promise, "m": the packet's JSON}. Its to_user_id names a member
/// (the access id the server gave at create/apply), the room server (SERVER_ID) or every other
/// member (BROADCAST_ID); from_user_id and sequence_no are set here, the numbers of one member
/// counting up from ackPrefix * ACK_PREFIX_UNIT, so that they are unique in the room.
/// A promised packet is acknowledged by whoever gets it (a member, or the server for its own
/// packets) with a Coop_Model_ACK naming its number; until then it is sent again (r = true) every
/// resendInterval seconds, and after maxResendCount resends given up: onReceiveAck gets null.
/// onReceiveAck returning false keeps waiting for a further ack (another member's).
/// Every packet that comes in, but the ACKs and heartbeats, goes to ReceivePacketAction (a packet
/// sent again is handed on once). A heartbeat goes to the server every heartbeatInterval seconds
/// and the server answers it; when nothing has come from the server for heartbeatTimeout seconds,
/// or the connection breaks, the socket is closed and HeartbeatDisconnected raised.
/// Times are the app's running seconds (Time.realtimeSinceStartup).
/// </summary>
public class ValnetixWebSocket : KtbWebSocket
{
	/// <summary>
	/// to_user_id of a packet for the room server, and from_user_id of the server's own packets.
	/// </summary>
	public const string SERVER_ID = "                                ";

	/// <summary>
	/// to_user_id of a packet for every other member of the room.
	/// </summary>
	public const string BROADCAST_ID = "@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@@";

	public const int ACK_PREFIX_UNIT = 100000000;

	private const int RECEIVED_MEMORY = 1024;

	public float resendInterval = 1.0f;
	public int maxResendCount = 5;
	public float heartbeatInterval = 2.0f;
	public float heartbeatTimeout = 10.0f;

	/// <summary>
	/// Gets every packet that comes in (the ACKs and heartbeats aside); callers also hand it packets
	/// of their own making (loop-backs).
	/// </summary>
	[NonSerialized]
	public Action<Coop_Model_Base> ReceivePacketAction = (model) => { };

	/// <summary>
	/// The room server fell silent, or the connection broke.
	/// </summary>
	public event EventHandler HeartbeatDisconnected;

	private class Promise
	{
		public int id;
		public Coop_Model_Base model;
		public Type type;
		public Func<Coop_Model_ACK, bool> onReceiveAck;
		public int resendCount;
		public double lastTime;
	}

	private readonly List<Promise> promises = new List<Promise>();
	private readonly HashSet<string> receivedKeys = new HashSet<string>();
	private readonly Queue<string> receivedOrder = new Queue<string>();
	private string fromId = string.Empty;
	private int sequenceNo;
	private double lastReceiveTime;
	private double lastHeartbeatTime;

	/// <summary>
	/// Connects to the room server at path as the member fromId (the access id the server gave).
	/// </summary>
	public void Connect(string path, string fromId, int ackPrefix)
	{
		Close();

		this.fromId = fromId;
		this.sequenceNo = ackPrefix * ACK_PREFIX_UNIT;
		receivedKeys.Clear();
		receivedOrder.Clear();

		string url = path + (path.Contains("?") ? "&" : "?") + "id=" + Uri.EscapeDataString(fromId);
		Connect(url);

		lastReceiveTime = Now;
		lastHeartbeatTime = Now;
	}

	public override void Close()
	{
		promises.Clear();
		base.Close();
	}

	/// <summary>
	/// Sends model (as type) to accessId; its number, or -1 when there is no connection.
	/// </summary>
	public int Send(Coop_Model_Base model, Type type, string accessId, bool promise, Func<Coop_Model_ACK, bool> onReceiveAck)
	{
		if (!IsConnected())
		{
			return -1;
		}

		model.from_user_id = fromId;
		model.to_user_id = accessId;
		model.sequence_no = ++sequenceNo;
		model.p = promise;
		model.IsResent = false;
		model.lastTime = 0.0f;

		if (promise)
		{
			promises.Add(new Promise { id = model.sequence_no, model = model, type = type, onReceiveAck = onReceiveAck, lastTime = Now });
		}
		SendText(Pack(model, type));

		return model.sequence_no;
	}

	/// <summary>
	/// Whether the packet of that number waits for no ack (any more).
	/// </summary>
	public bool IsCompleteSend(int id)
	{
		return !promises.Exists(promise => promise.id == id);
	}

	public static string Pack(Coop_Model_Base model, Type type)
	{
		return "{\"p\":" + (model.p ? "true" : "false") + ",\"m\":" + model.Serialize(type) + "}";
	}

	/// <summary>
	/// The packet of a text as Pack makes it, read as the model class of its packet type.
	/// </summary>
	public static Coop_Model_Base Unpack(string text)
	{
		using (JsonDocument document = JsonDocument.Parse(text))
		{
			JsonElement root = document.RootElement;
			JsonElement body = root.GetProperty("m");
			JsonElement typeNumber;
			PACKET_TYPE packetType = (PACKET_TYPE)(body.TryGetProperty("c", out typeNumber) ? typeNumber.GetInt32() : 0);
			Coop_Model_Base model = (Coop_Model_Base)JSONSerializer.Deserialize(body.GetRawText(), packetType.GetModelType());
			JsonElement promise;
			model.p = root.TryGetProperty("p", out promise) && promise.ValueKind == JsonValueKind.True;
			return model;
		}
	}

	protected override void OnReceiveMessage(string text)
	{
		Coop_Model_Base model;
		try
		{
			model = Unpack(text);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogWarning("[ValnetixWebSocket] unreadable packet: " + e.Message);
			return;
		}
		lastReceiveTime = Now;

		switch (model.packet_type)
		{
		case PACKET_TYPE.ACK:
			ReceiveAck((Coop_Model_ACK)model);
			return;
		case PACKET_TYPE.HEARTBEAT:
			return;
		}

		if (model.p)
		{
			Coop_Model_ACK ack = new Coop_Model_ACK();
			ack.ack = model.sequence_no;
			ack.positive = true;
			Send(ack, typeof(Coop_Model_ACK), model.from_user_id, false, null);

			// a packet sent again whose first sending came through is handed on once
			string key = model.from_user_id + "#" + model.sequence_no;
			if (receivedKeys.Contains(key))
			{
				return;
			}
			receivedKeys.Add(key);
			receivedOrder.Enqueue(key);
			if (RECEIVED_MEMORY < receivedOrder.Count)
			{
				receivedKeys.Remove(receivedOrder.Dequeue());
			}
		}

		ReceivePacketAction(model);
	}

	private void ReceiveAck(Coop_Model_ACK ack)
	{
		Promise promise = promises.Find(p => p.id == ack.ack);
		if (promise == null)
		{
			return;
		}
		if (promise.onReceiveAck == null || promise.onReceiveAck(ack))
		{
			promises.Remove(promise);
		}
	}

	protected override void OnConnectionLost()
	{
		promises.Clear();
		RaiseHeartbeatDisconnected();
	}

	protected override void Update()
	{
		base.Update();

		if (!IsConnected())
		{
			return;
		}

		if (heartbeatTimeout <= Now - lastReceiveTime)
		{
			Close();
			RaiseHeartbeatDisconnected();
			return;
		}

		if (heartbeatInterval <= Now - lastHeartbeatTime)
		{
			lastHeartbeatTime = Now;
			Coop_Model_Base heartbeat = new Coop_Model_Base();
			heartbeat.packet_type = PACKET_TYPE.HEARTBEAT;
			Send(heartbeat, typeof(Coop_Model_Base), SERVER_ID, false, null);
		}

		foreach (Promise promise in promises.ToArray())
		{
			if (!promises.Contains(promise) || Now - promise.lastTime < resendInterval)
			{
				continue;
			}
			if (maxResendCount <= promise.resendCount)
			{
				promises.Remove(promise);
				if (promise.onReceiveAck != null)
				{
					promise.onReceiveAck(null);
				}
				if (!IsConnected())
				{
					return;
				}
				continue;
			}
			promise.resendCount++;
			promise.model.IsResent = true;
			promise.model.lastTime = (float)(Now - promise.lastTime);
			promise.lastTime = Now;
			SendText(Pack(promise.model, promise.type));
		}
	}

	private void RaiseHeartbeatDisconnected()
	{
		if (HeartbeatDisconnected != null)
		{
			HeartbeatDisconnected(this, EventArgs.Empty);
		}
	}

	private double Now
	{
		get { return Time.realtimeSinceStartup; }
	}
}
