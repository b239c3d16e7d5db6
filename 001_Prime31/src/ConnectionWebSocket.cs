/*
 * Opens one WebSocket to ServerUrl on Start and reports its state to Connection.I. It passes
 * itself when the socket opens, and passes null on close, on error, or when a polling coroutine
 * finds the socket closed. Incoming text is only logged. Binary frames are logged as two integers,
 * and mobile frames are base64-decoded first. Send, Close and isOpen forward to the socket, so
 * they need Start to have run.
 */
using UnityEngine;
using System.Collections;

public class ConnectionWebSocket : MonoBehaviour, WebSocketUnityDelegate {
	
	WebSocketUnity webSocket;

	public float CheckAliveTimer = 5.0f;
	public string ServerUrl = "ws://game-server.example:8080/RT-ws";
	void Start () {
		// A second Start while the socket is open does nothing, so no extra socket or checker
		// coroutine is created.
		if (webSocket == null || !webSocket.IsOpened())
		{
			webSocket = new WebSocketUnity(ServerUrl, this);
			webSocket.Open();
			StartCoroutine(checkAlive());
		}
	}
	
	public IEnumerator checkAlive()
	{
		while (true) {
			yield return new WaitForSeconds (CheckAliveTimer);
			if (!isOpen()) {
				break;
			}
		}
		// Reached only after a check finds the socket closed, so the checker runs once per opened
		// socket.
		Connection.I.WebSocketConnection (null);
	}
	
	public void Close()
	{
		webSocket.Close();
	}
	
	public bool isOpen()
	{
		return webSocket.IsOpened();
	}
	
	public void Send(string s)
	{
		webSocket.Send (s);
	}
	
	public void OnWebSocketUnityOpen(string sender)
	{
		Debug.Log(string.Format("WebSocket connected, {0}", sender));
		Connection.I.WebSocketConnection (this);
	}
	public void OnWebSocketUnityClose(string reason)
	{
		Debug.Log(string.Format("WebSocket Close : {0}", reason));
		Connection.I.WebSocketConnection (null);
	}
	public void OnWebSocketUnityReceiveMessage(string message)
	{
		Debug.Log (string.Format ("Received from server : {0}", message));
	}
	
	public void OnWebSocketUnityReceiveDataOnMobile(string base64EncodedData)
	{
		byte[] data = webSocket.decodeBase64String(base64EncodedData);
		OnWebSocketUnityReceiveData (data);
	}
	
	public void OnWebSocketUnityReceiveData(byte[] data)
	{
		// The data must hold at least 8 bytes; BitConverter reads each int in the machine's byte
		// order.
		int x = System.BitConverter.ToInt32 (data, 0);
		int y = System.BitConverter.ToInt32 (data, 4);
		Debug.Log (string.Format ("Received data from server : {0}, {1}", x, y));
	}
	public void OnWebSocketUnityError(string error)
	{
		Debug.LogError(string.Format("WebSocket Error : {0}",error));
		Connection.I.WebSocketConnection (null);
	}
}
