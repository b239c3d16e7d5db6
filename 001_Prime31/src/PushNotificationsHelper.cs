using System;
using N = PushNotificationsHandler.Notifications;

/// <summary>
/// Keeps the local notifications in step with the game: each call drops the notification it is about and
/// schedules it again for when the thing will happen, if that is still ahead. Scheduling waits until the game
/// has started and skips types whose group the player has switched off (PushNotificationsHandler).
/// </summary>
public static class PushNotificationsHelper
{
	/// <summary>
	/// The special offer reminder comes this long before the offer ends.
	/// </summary>
	private const int SpecialOfferReminderSeconds = 3600;

	/// <summary>
	/// When the tank will be full: one fill interval after the last unit for each unit missing.
	/// </summary>
	public static void FuelTankFull()
	{
		PlayerData p = DataMaster.I.CurrentPlayer;
		int missing = (int)p.MaxFuel - p.Fuel;
		double seconds = (DataMaster.I.SinceLastFuelOverTime.AddSeconds((double)missing * (int)p.FillrateFuel) - DataMaster.UtcNow).TotalSeconds;
		schedule(N.FuelTankFull, missing > 0 ? seconds : 0);
	}

	public static void UpgradeComplete(Type upgrade, int seconds)
	{
		N n;
		if (upgradeNotification(upgrade, out n))
			schedule(n, seconds);
	}

	public static void CancelUpgrades(Type upgrade)
	{
		N n;
		if (upgradeNotification(upgrade, out n))
			schedule(n, 0);
	}

	public static void CaravansFull()
	{
		int seconds = 0;
		if (RotaryHandler.I != null)
			RotaryHandler.I.TimeToFullRotarys(out seconds);
		schedule(N.CaravansFull, seconds);
	}

	/// <summary>
	/// offerIndex is below zero, and seconds 0, when no offer runs.
	/// </summary>
	public static void SpecielOfferEnding(int offerIndex, int secondsLeft)
	{
		schedule(N.SpecialOffer, offerIndex >= 0 ? secondsLeft - SpecialOfferReminderSeconds : 0);
	}

	/// <summary>
	/// time is in ticks; name is the rival who takes the record.
	/// </summary>
	public static void ChallengeRecordBroken(long time, Challenge challenge, string name)
	{
		N record, reward;
		if (challengeNotifications(challenge, out record, out reward))
			schedule(record, (new DateTime(time) - DataMaster.UtcNow).TotalSeconds, name);
	}

	/// <summary>
	/// time is in ticks; name is the rival who pushes the player out of the reward position.
	/// </summary>
	public static void ChallengeRewardPositionChanged(long time, Challenge challenge, string name)
	{
		N record, reward;
		if (challengeNotifications(challenge, out record, out reward))
			schedule(reward, (new DateTime(time) - DataMaster.UtcNow).TotalSeconds, name);
	}

	public static void CancelChallengeEventNotifications(Challenge challenge)
	{
		N record, reward;
		if (challengeNotifications(challenge, out record, out reward))
		{
			schedule(record, 0);
			schedule(reward, 0);
		}
	}

	private static void schedule(N n, double seconds, string personalization = "")
	{
		PushNotificationsHandler h = PushNotificationsHandler.I;
		if (h == null)
			return;
		h.CancelNotification(n);
		if (seconds >= 1 && h.PushNotificationsAllowedHandle && h.IsPushNotificationTypeAllowed(n))
			h.CreateScheduledNotification(n, (int)seconds, 0, personalization);
	}

	private static bool upgradeNotification(Type upgrade, out N n)
	{
		n = upgrade == typeof(PlayerData.OwnedCar) ? N.CarUpgrade : N.FuelUpgrade;
		return upgrade == typeof(PlayerData.OwnedCar) || upgrade == typeof(PlayerData.PlayerMaxFuel) || upgrade == typeof(PlayerData.PlayerFuelFillRate);
	}

	/// <summary>
	/// Track challenges have no notifications.
	/// </summary>
	private static bool challengeNotifications(Challenge challenge, out N record, out N reward)
	{
		record = N.ChallengeBoatRecordLost;
		reward = N.ChallengeBoatRewardLost;
		if (challenge is Challenge.Dunsfold)
		{
			record = N.ChallengeBurnoutRecordLost;
			reward = N.ChallengeBurnoutRewardLost;
		}
		else if (challenge is Challenge.Robin)
		{
			record = N.ChallengeRobinRecordLost;
			reward = N.ChallengeRobinRewardLost;
		}
		return challenge is Challenge.Boat || challenge is Challenge.Dunsfold || challenge is Challenge.Robin;
	}
}
