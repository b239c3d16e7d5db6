/*
 * Turns game notification kinds into localized title and body text, and schedules or cancels them
 * through PushNotificationsManager. It also tracks which groups of kinds the player allows, stored
 * as a bitmask in PlayerPrefs under "PushSettings" where bit i belongs to group i. Awake reads the
 * mask and SavePushNotificationGroups writes it back. PushNotificationsAllowedHandle is false
 * after Awake and becomes true once GameStarted runs. By default a notification's local ID is its
 * enum value, so cancelling by enum reaches anything created without an explicit ID.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PushNotificationsHandler : MonoBehaviour
{
	/// <summary>
	/// Awake sets this only while it is null, so the first instance to wake keeps it.
	/// </summary>
	public static PushNotificationsHandler I;
	
	public PushNotificationGroup[] PushNotificationGroups;
	
	
	public Notification[] notifications;

	public Additionals churnNotify;
	
	[System.Serializable]
	public class Localization
	{
		public string headingID;
		public string messageID;
	}
	
	[System.Serializable]
	public class PushNotificationGroup
	{
		public string ID;
		public bool allowed;
		public Notifications[] notificationsTypes;
	}
	
	[System.Serializable]
	public class Additionals
	{
		public float churn1NotifyInHours;
		public float churn2NotifyInHours;
	}

	[System.Serializable]
	public class Notification
	{
		public Notifications notification;
		public Localization localization;
	}

	public enum Notifications
	{
		FuelTankFull,
		FuelUpgrade,
		CarUpgrade,
		CaravansFull,
        ChurnPotato,
        ChurnPlayer,
        SpinnerReady,
	    SpecialOffer,
	    ChallengeBoat,
	    ChallengeRocket,
	    ChallengeBurnout,
	    ChallengeBurnoutRewardLost,
	    ChallengeBoatRewardLost,
	    ChallengeRobinRewardLost,
	    ChallengeBurnoutRecordLost,
	    ChallengeBoatRecordLost,
	    ChallengeRobinRecordLost,
	    SpinnerUnspun,
        QuestAvailable,
        QuestClaimable,
	}

    public bool PushNotificationsAllowedHandle { get; set; }

    public void Awake()
    {
        if (I == null)
            I = this;
        
		if (PushNotificationGroups != null)
		{
			// The default int.MaxValue has every bit from 0 to 30 set, so with nothing saved those
			// groups start allowed. A saved 5 (binary 101) allows groups 0 and 2 and blocks group
			// 1.
			int notificationsConfig = PlayerPrefs.GetInt("PushSettings", int.MaxValue);
			for (int i = 0; i < PushNotificationGroups.Length; i++)
			{
				PushNotificationGroups[i].allowed = (notificationsConfig & (1 << i)) != 0;
			}
		}

        PushNotificationsAllowedHandle = false;
    }

    public void GameStarted()
	{
        PushNotificationsAllowedHandle = true;
        UIHelper.I.OnApplicationPause(false);
    }
	
	public bool CancelNotification(Notifications aNotification)
	{
		return PushNotificationsManager.I.CancelNotification((int)aNotification);
	}

	public bool CancelNotification(int aIdentifier)
	{
		return PushNotificationsManager.I.CancelNotification(aIdentifier);
	}
	
	/// <summary>
	/// Returns false without scheduling when the notifications array has no entry for the kind.
	/// </summary>
	public bool CreateScheduledNotification(Notifications aNotification, int aTriggerInSeconds = 0, int aLocalID = 0, string personalization = "")
	{
		Notification notif;
		if (GetNotification(aNotification, out notif))
		{
			// An ID of zero or less falls back to the enum value, e.g. SpinnerReady gives 6 and
			// FuelTankFull gives 0.
			aLocalID = aLocalID > 0 ? aLocalID : (int)aNotification;
			string titel = Translation.I.GetTranslation(notif.localization.headingID);
			string body = Translation.I.GetTranslation(notif.localization.messageID);
            if (!string.IsNullOrEmpty(personalization))
            {
                // The translated body acts as a format string, so its {0} placeholder receives the
                // personalization text.
                body = string.Format(body, personalization);
            }

            // The manager receives the lowercase enum name, e.g. "challengeboat".
            string notifID = System.Enum.GetName(typeof(PushNotificationsHandler.Notifications), aNotification).ToLower();

			// Regex.Unescape turns escape sequences in the translated text, such as \n, into real
			// characters.
			return PushNotificationsManager.I.CreateScheduledNotification(Regex.Unescape(titel), Regex.Unescape(body), aTriggerInSeconds, aLocalID, notifID, null, 1);
		}
		return false;
	}

    public bool CreateRepeatingNotification(Notifications aNotification, int aFirstTriggerInSeconds, int aIntervalInSeconds, int aLocalID = 0)
	{
        Notification notif;
        if (GetNotification(aNotification, out notif))
        {
            aLocalID = aLocalID > 0 ? aLocalID : (int) aNotification;
            string titel = Translation.I.GetTranslation(notif.localization.headingID);
            string body = Translation.I.GetTranslation(notif.localization.messageID);

            string notifID = System.Enum.GetName(typeof(PushNotificationsHandler.Notifications), aNotification).ToLower();

            // Unlike the scheduled variant, the body gets no personalization formatting here.
            return PushNotificationsManager.I.CreateRepeatingNotification(Regex.Unescape(titel), Regex.Unescape(body), aFirstTriggerInSeconds, aIntervalInSeconds, aLocalID, notifID, null, 1);
        }
        return false;
    }

	public bool GetNotification(Notifications aNotifications, out Notification oNotification)
	{
        oNotification = null;
		// The first entry whose kind matches wins, so later duplicates are ignored.
		foreach (Notification notification in notifications)
		{
			if (notification.notification.Equals(aNotifications))
			{
				oNotification = notification;
				return true;
			}
		}
		return false;
	}

	public void SavePushNotificationGroups()
	{
        // Initializes the manager first if it has not yet asked about push permission.
        if(!PushNotificationsManager.I.IsAskedPush)
            PushNotificationsManager.I.InitUTManager();

		if (PushNotificationGroups != null)
		{
			// Starts with all bits set and clears one bit per disallowed group. Kinds in those
			// groups are cancelled right away, so anything already scheduled for them will not
			// fire.
			int notificationsConfig = int.MaxValue;
			for (int i = 0; i < PushNotificationGroups.Length; i++)
			{
				if (!PushNotificationGroups[i].allowed)
				{
					CancelNotifications(PushNotificationGroups[i].notificationsTypes);
					notificationsConfig &= ~(1 << i);
				}
			}
			PlayerPrefs.SetInt("PushSettings", notificationsConfig);
		}
	}
	
	public void CancelNotifications(Notifications[] aNotifications)
	{
		if (aNotifications != null)
		{
			foreach (Notifications notification in aNotifications)
			{
				PushNotificationsManager.I.CancelNotification((int)notification);
			}
		}
	}
	
	public bool IsPushNotificationTypeAllowed(Notifications n)
	{
		if (PushNotificationGroups == null)
			return true;

		foreach(var group in PushNotificationGroups)
		{
			if (group.notificationsTypes != null)
			{
				foreach (var type in group.notificationsTypes)
				{
					if (type == n)
						return group.allowed;
				}
			}
		}

		return true;
	}
}
