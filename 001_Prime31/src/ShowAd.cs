using System.Collections.Generic;

/// <summary>
/// Rewarded ads, counted per ad group ("OUT_OF_FUEL", "RUSH_SHAVE", "CHALLENGE_ATTEMPT"). Every watched ad
/// has its own cooldown of DataMaster.AdWatchCooldown minutes; a group offers an ad while fewer than
/// DataMaster.MaxAddCount of its ads are cooling down and the ad network has one to show. The watch times are
/// kept on the player (PlayerData.adGroupData).
/// </summary>
public class ShowAd
{
	public delegate void Action<T>(T value);

	public static ShowAd I = new ShowAd();

	/// <summary>
	/// Stands in for the ad network: it fills an ad, which is then watched to the end, only while this is set.
	/// </summary>
	public static bool NetworkFillsAd;

	public bool IsAdAvailableForGroup(string groupId)
	{
		return NetworkFillsAd && adsCoolingDown(groupId) < DataMaster.I.MaxAddCount;
	}

	/// <summary>
	/// onFinished gets true when the ad was watched to the end, which starts its cooldown, and false when no
	/// ad could be shown.
	/// </summary>
	public void TryShowAdForGroup(string groupId, Action<bool> onFinished)
	{
		bool watched = IsAdAvailableForGroup(groupId);
		if (watched)
		{
			getGroup(groupId).adTicks.Add(DataMaster.UtcNow.Ticks);
			DataMaster.I.SavePlayer();
		}
		if (onFinished != null)
			onFinished(watched);
	}

	/// <summary>
	/// Drops the watch times whose cooldown is over and counts the rest.
	/// </summary>
	private int adsCoolingDown(string groupId)
	{
		long cooledDown = DataMaster.UtcNow.AddMinutes(-DataMaster.I.AdWatchCooldown).Ticks;
		AdGroupData group = getGroup(groupId);
		group.adTicks.RemoveAll(t => t <= cooledDown);
		return group.adTicks.Count;
	}

	private AdGroupData getGroup(string groupId)
	{
		List<AdGroupData> groups = DataMaster.I.CurrentPlayer.adGroupData;
		AdGroupData group = groups.Find(g => g.groupId == groupId);
		if (group == null)
		{
			group = new AdGroupData();
			group.groupId = groupId;
			groups.Add(group);
		}
		return group;
	}
}
