using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// The coop socket's line (placed in the Common scene, as ValnetixWebSocket): one WebSocket
/// connection (the framework's ClientWebSocket) to the URL the server names, carrying text
/// messages. Connect waits until the connection is up or has failed (the room server is the game's
/// own, close by); the messages that come in are kept and handed, in Update on the game's thread,
/// to OnReceiveMessage in the order they came; a connection that ends without Close is reported
/// there once through OnConnectionLost.
/// </summary>
public class KtbWebSocket : Singleton<KtbWebSocket>
{
	/// <summary>
	/// Seconds (wall clock) Connect waits for the connection.
	/// </summary>
	public const float CONNECT_WAIT_SECONDS = 10.0f;

	private const int RECEIVE_BUFFER_SIZE = 8192;

	private ClientWebSocket socket;
	private CancellationTokenSource receiveCancel;
	private readonly ConcurrentQueue<string> receivedMessages = new ConcurrentQueue<string>();
	private volatile bool isLost;

	/// <summary>
	/// Opens the connection to url (ws://...), closing the one there was.
	/// </summary>
	public void Connect(string url)
	{
		Close();

		ClientWebSocket newSocket = new ClientWebSocket();
		try
		{
			Task connecting = newSocket.ConnectAsync(new Uri(url), CancellationToken.None);
			if (!connecting.Wait(TimeSpan.FromSeconds(CONNECT_WAIT_SECONDS)) || newSocket.State != WebSocketState.Open)
			{
				Debug.LogWarning("[KtbWebSocket] no connection to " + url);
				newSocket.Abort();
				newSocket.Dispose();
				return;
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("[KtbWebSocket] no connection to " + url + ": " + e.GetBaseException().Message);
			newSocket.Dispose();
			return;
		}

		socket = newSocket;
		isLost = false;
		receiveCancel = new CancellationTokenSource();
		CancellationToken token = receiveCancel.Token;
		Task.Run(() => ReceiveLoop(newSocket, token));
	}

	public bool IsConnected()
	{
		return socket != null && !isLost && socket.State == WebSocketState.Open;
	}

	/// <summary>
	/// Ends the connection; the messages not handed on yet are dropped.
	/// </summary>
	public virtual void Close()
	{
		if (socket == null)
		{
			return;
		}
		ClientWebSocket closing = socket;
		socket = null;
		receiveCancel.Cancel();
		try
		{
			if (closing.State == WebSocketState.Open)
			{
				closing.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait(1000);
			}
		}
		catch (Exception)
		{
			// the other side is gone already
		}
		closing.Abort();
		closing.Dispose();
		string dropped;
		while (receivedMessages.TryDequeue(out dropped))
		{
		}
	}

	/// <summary>
	/// Sends one text message; false when there is no connection (or it broke).
	/// </summary>
	public bool SendText(string text)
	{
		if (!IsConnected())
		{
			return false;
		}
		try
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
			return true;
		}
		catch (Exception e)
		{
			Debug.LogWarning("[KtbWebSocket] send failed: " + e.GetBaseException().Message);
			isLost = true;
			return false;
		}
	}

	/// <summary>
	/// A message that came in (on the game's thread).
	/// </summary>
	protected virtual void OnReceiveMessage(string text)
	{
	}

	/// <summary>
	/// The connection ended without Close (the server closed it or is gone).
	/// </summary>
	protected virtual void OnConnectionLost()
	{
	}

	protected virtual void Update()
	{
		// read before the queue is emptied: every message that came before the loss gets handed on
		bool lost = isLost;
		string text;
		while (socket != null && receivedMessages.TryDequeue(out text))
		{
			OnReceiveMessage(text);
		}

		if (socket != null && lost)
		{
			Close();
			OnConnectionLost();
		}
	}

	protected virtual void OnDestroy()
	{
		Close();
	}

	private async Task ReceiveLoop(ClientWebSocket from, CancellationToken token)
	{
		byte[] buffer = new byte[RECEIVE_BUFFER_SIZE];
		MemoryStream message = new MemoryStream();
		try
		{
			while (!token.IsCancellationRequested)
			{
				WebSocketReceiveResult result = await from.ReceiveAsync(new ArraySegment<byte>(buffer), token);
				if (result.MessageType == WebSocketMessageType.Close)
				{
					break;
				}
				message.Write(buffer, 0, result.Count);
				if (result.EndOfMessage)
				{
					receivedMessages.Enqueue(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
					message.SetLength(0);
				}
			}
		}
		catch (Exception)
		{
			// closed under the loop, or the connection broke
		}
		if (!token.IsCancellationRequested)
		{
			isLost = true;
		}
	}
}
