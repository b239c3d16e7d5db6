// Stand-in for the WebSocketUnity plugin: a real WebSocket client handed on to .NET's ClientWebSocket. The delegate's
// methods run on the main thread: socket events are queued and delivered from a pump component's Update.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public interface WebSocketUnityDelegate
{
	void OnWebSocketUnityOpen(string sender);
	void OnWebSocketUnityClose(string reason);
	void OnWebSocketUnityReceiveMessage(string message);
	void OnWebSocketUnityReceiveDataOnMobile(string base64EncodedData);
	void OnWebSocketUnityReceiveData(byte[] data);
	void OnWebSocketUnityError(string error);
}

public class WebSocketUnity
{
	static readonly ConcurrentQueue<Action> mainThread = new ConcurrentQueue<Action>();
	static Pump pump;

	readonly Uri uri;
	readonly WebSocketUnityDelegate listener;
	readonly CancellationTokenSource cancel = new CancellationTokenSource();
	ClientWebSocket socket;
	Task sending = Task.CompletedTask;
	volatile bool opened, closing;

	public WebSocketUnity(string url, WebSocketUnityDelegate listener)
	{
		uri = new Uri(url);
		this.listener = listener;
	}

	public bool IsOpened() => opened;

	public void Open()
	{
		if (pump == null)
		{
			var go = new GameObject("WebSocketUnity");
			UnityEngine.Object.DontDestroyOnLoad(go);
			pump = go.AddComponent<Pump>();
		}
		socket = new ClientWebSocket();
		_ = Run();
	}

	public void Send(string s)
	{
		var bytes = new ArraySegment<byte>(Encoding.UTF8.GetBytes(s));
		lock (this)
			sending = sending.ContinueWith(_ => socket.SendAsync(bytes, WebSocketMessageType.Text, true, cancel.Token)).Unwrap()
				.ContinueWith(t => { if (t.IsFaulted) Post(() => listener.OnWebSocketUnityError(t.Exception.GetBaseException().Message)); });
	}

	public void Close()
	{
		if (socket == null || closing) return;
		closing = true;
		opened = false;
		if (socket.State == WebSocketState.Open)
			socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ContinueWith(t => { if (t.IsFaulted) cancel.Cancel(); });
		else cancel.Cancel();
	}

	public byte[] decodeBase64String(string s) => Convert.FromBase64String(s);

	async Task Run()
	{
		try
		{
			await socket.ConnectAsync(uri, cancel.Token);
			opened = !closing;
			Post(() => listener.OnWebSocketUnityOpen(uri.ToString()));
			var buffer = new byte[8192];
			var message = new MemoryStream();
			while (true)
			{
				var r = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
				if (r.MessageType == WebSocketMessageType.Close)
				{
					opened = false;
					if (socket.State == WebSocketState.CloseReceived)
						await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
					string reason = string.IsNullOrEmpty(r.CloseStatusDescription) ? "closed" : r.CloseStatusDescription;
					Post(() => listener.OnWebSocketUnityClose(reason));
					return;
				}
				message.Write(buffer, 0, r.Count);
				if (!r.EndOfMessage) continue;
				byte[] data = message.ToArray();
				message.SetLength(0);
				if (r.MessageType == WebSocketMessageType.Text) Post(() => listener.OnWebSocketUnityReceiveMessage(Encoding.UTF8.GetString(data)));
				else Post(() => listener.OnWebSocketUnityReceiveData(data));
			}
		}
		catch (Exception e)
		{
			opened = false;
			if (closing) Post(() => listener.OnWebSocketUnityClose("closed"));
			else Post(() => listener.OnWebSocketUnityError(e.Message));
		}
	}

	static void Post(Action a) => mainThread.Enqueue(a);

	class Pump : MonoBehaviour
	{
		void Update()
		{
			while (mainThread.TryDequeue(out var a)) a();
		}
	}
}
