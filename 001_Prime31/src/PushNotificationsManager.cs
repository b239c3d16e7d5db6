using System;
using System.Collections.Generic;
using Firebase.Messaging;
using UnityEngine;

/// <summary>
/// The device's notifications. Local ones are scheduled and cancelled by ID, and a new one replaces an old one
/// with the same ID; standing in for the device, this keeps them in Scheduled rather than showing them.
/// Remote messages arrive through Firebase and are passed on to OnPushNotificationReceived. The device asks
/// the player's permission once, at InitUTManager or the first scheduling, and this stand-in grants it.
/// </summary>
public class PushNotificationsManager
{
	public class ScheduledNotification
	{
		public int ID;
		public string Title;
		public string Body;
		public string Tag;
		public DateTime FireTime;
		/// <summary>
		/// Seconds between repeats; 0 when it fires once.
		/// </summary>
		public int RepeatSeconds;
	}

	public static PushNotificationsManager I = new PushNotificationsManager();

	public static event Action<FirebaseMessage> OnPushNotificationReceived;

	public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

	private const string AskedKey = "PushNotificationsAsked";

	private PushNotificationsManager()
	{
		FirebaseMessaging.MessageReceived += (sender, e) =>
		{
			if (OnPushNotificationReceived != null)
				OnPushNotificationReceived(e.Message);
		};
	}

	public bool IsAskedPush
	{
		get { return PlayerPrefs.GetInt(AskedKey, 0) == 1; }
	}

	/// <summary>
	/// Granted once asked.
	/// </summary>
	public bool IsNotificationsAllowed
	{
		get { return IsAskedPush; }
	}

	public void InitUTManager()
	{
		PlayerPrefs.SetInt(AskedKey, 1);
	}

	public bool CreateScheduledNotification(string title, string body, int triggerInSeconds, int id, string tag, IDictionary<string, string> userData, int badgeNumber)
	{
		return schedule(title, body, triggerInSeconds, 0, id, tag);
	}

	public bool CreateRepeatingNotification(string title, string body, int firstTriggerInSeconds, int intervalInSeconds, int id, string tag, IDictionary<string, string> userData, int badgeNumber)
	{
		return schedule(title, body, firstTriggerInSeconds, intervalInSeconds, id, tag);
	}

	/// <summary>
	/// True when a notification with the ID was scheduled.
	/// </summary>
	public bool CancelNotification(int id)
	{
		return Scheduled.RemoveAll(n => n.ID == id) > 0;
	}

	private bool schedule(string title, string body, int triggerInSeconds, int repeatSeconds, int id, string tag)
	{
		if (!IsAskedPush)
			InitUTManager();
		if (!IsNotificationsAllowed)
			return false;

		CancelNotification(id);
		ScheduledNotification n = new ScheduledNotification();
		n.ID = id;
		n.Title = title;
		n.Body = body;
		n.Tag = tag;
		n.FireTime = DataMaster.UtcNow.AddSeconds(triggerInSeconds);
		n.RepeatSeconds = repeatSeconds;
		Scheduled.Add(n);
		return true;
	}
}
