using UnityEngine;

/// <summary>
/// The game's analytics events. Each call makes one event, named in colon-separated parts with its number
/// under "value", and sends it at once; events the service refuses are kept in a file until a later send
/// gets them through (MyAnalytics.AnalyticsBase).
/// </summary>
public class AnalyticsHandler : MyAnalytics.AnalyticsBase
{
	public static AnalyticsHandler I = new AnalyticsHandler();

	private AnalyticsHandler()
	{
		ID = "GameEvents";

		setNewDataToFile = true;
		loadDataFromFile = true;
		sendDataToServer = true;
		deleteSendedData = true;
	}

	public int getCurrentLevel()
	{
		return DataMaster.I.CurrentLevel;
	}

	public void TrySendToGameAnalytics(string eventName)
	{
		TrySetEventName(eventName);
		TrySendToAnalytics();
	}

	public void TrySendToGameAnalytics(string eventName, float value)
	{
		TrySetEventName(eventName);
		TrySetData("value", value);
		TrySendToAnalytics();
	}

	/// <summary>
	/// The event is named eventName + key. Besides the value it carries the level, when one is given, and the
	/// player's times: days since the first run and minutes of game time.
	/// </summary>
	public void TrySendToGameAnalyticsWithTimes(string eventName, string key, float value, int level = -1)
	{
		TrySetEventName(eventName + key);
		TrySetData("value", value);
		if (level >= 0)
			TrySetData("level", level);
		TrySetData("installedDaysAgo", MyAnalytics.GameAnalytics.I.TryGetRealTime().TotalDays);
		TrySetData("gameTimeMinutes", MyAnalytics.GameAnalytics.I.TryGetTotalGameTime().TotalMinutes);
		TrySendToAnalytics();
	}

	public void CarBought(string carID)
	{
		TrySendToGameAnalyticsWithTimes("Garage:BoughtCar:", carID, 1, getCurrentLevel());
	}

	public void BuyTrick(string trickID, int cost)
	{
		TrySendToGameAnalyticsWithTimes("Shop:BoughtTrick:" + trickID + ":", "Cost", cost, getCurrentLevel());
	}

	public void BoughtFuelForRace(int fuel, int coinsLeft)
	{
		TrySendToGameAnalyticsWithTimes("Shop:BoughtFuelForRace" + fuel + ":", "CoinsLeft", coinsLeft, getCurrentLevel());
	}

	/// <summary>
	/// An ad was offered to the player; detail tells what for, e.g. which car.
	/// </summary>
	public void ProposedAd(string adGroup, string detail)
	{
		TrySendToGameAnalytics("Ads:Proposed:" + adGroup + detail, 1);
	}

	/// <summary>
	/// value is what the ad gave, e.g. minutes shaved off an upgrade.
	/// </summary>
	public void AdResult(bool finished, string adGroup, float value)
	{
		TrySendToGameAnalytics("Ads:" + (finished ? "Watched:" : "Skipped:") + adGroup, value);
	}

	public void TutorialCompleted()
	{
		TrySendToGameAnalyticsWithTimes("Progress:", "TutorialCompleted", 1, getCurrentLevel());
	}

	public void ProgressToLevel20()
	{
		TrySendToGameAnalyticsWithTimes("Progress:", "Level20", 1, getCurrentLevel());
	}

	/// <summary>
	/// The player took all stars of a level at once, so asking for a rating may be shown.
	/// </summary>
	public void CanShowRequest()
	{
		TrySendToGameAnalyticsWithTimes("Progress:", "CanShowRequest", 1, getCurrentLevel());
	}

	public void TrySendDirtyTrickUsageData(string trickID)
	{
		TrySendToGameAnalytics("Race:DirtyTrickUsed:" + trickID, getCurrentLevel());
	}

	public void TrySendCaravanEvent(string eventName, bool value)
	{
		TrySendToGameAnalytics("Caravan:" + eventName, value ? 1f : 0f);
	}

	/// <summary>
	/// How far the player has got by this minute of the first session: the levels unlocked.
	/// </summary>
	public void SendFirstSessionProgress(int minute)
	{
		TrySendToGameAnalytics("FirstSession:Minute" + minute, DataMaster.I.CurrentPlayer.UnlockedLevels.Count);
	}
}
