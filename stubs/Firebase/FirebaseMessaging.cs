// Stand-in for the Firebase Cloud Messaging SDK (Firebase.Messaging): no token and no message arrive unless a test
// hands one in through Receive/ReceiveToken.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
	public class FirebaseNotification
	{
		public string Title { get; set; }
		public string Body { get; set; }
	}

	public class FirebaseMessage
	{
		public string MessageId { get; set; }
		public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
		public FirebaseNotification Notification { get; set; }
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; }
		public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }
	}

	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; }
		public TokenReceivedEventArgs(string token) { Token = token; }
	}

	public static class FirebaseMessaging
	{
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;

		/// <summary>Delivers a push message to the subscribers (what the device would do).</summary>
		public static void Receive(FirebaseMessage message) => MessageReceived?.Invoke(null, new MessageReceivedEventArgs(message));

		/// <summary>Delivers a registration token to the subscribers.</summary>
		public static void ReceiveToken(string token) => TokenReceived?.Invoke(null, new TokenReceivedEventArgs(token));
	}
}
