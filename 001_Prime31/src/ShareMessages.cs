using System.Collections.Generic;

/// <summary>
/// Turns share-worthy moments (a special stage won, a race's feats, a car bought or fully upgraded, a challenge
/// result) into a share text. The latest one waits until the result screens offer it through WebShare.
/// </summary>
public static class ShareMessages
{
	public enum CarEvent { Purchase, Upgrade }

	/// <summary>The share text waiting for the share popup; null when nothing is worth sharing.</summary>
	public static string Pending { get; private set; }

	public static void ShareSpecialStage(LevelScenes level, int stars, float score)
	{
		set("ID_SHARE_SPECIAL_STAGE", level, stars, score);
	}

	public static void ShareRaceOver(Dictionary<string, int> usedTricks, bool reachedTopGear, bool pickedFourSpecials, int usedTutorialPotato)
	{
		if (reachedTopGear)
			set("ID_SHARE_TOP_GEAR");
		else if (pickedFourSpecials)
			set("ID_SHARE_FOUR_SPECIALS");
		else if (usedTutorialPotato > 0)
			set("ID_SHARE_POTATO");
		else
		{
			// The trick used most in the race.
			KeyValuePair<string, int> most = new KeyValuePair<string, int>(null, 0);
			foreach (var trick in usedTricks)
				if (trick.Value > most.Value)
					most = trick;
			if (most.Key != null)
				set("ID_SHARE_TRICK", most.Key, most.Value);
		}
	}

	public static void ShareCarEvent(CarEvent carEvent, string carID)
	{
		set(carEvent == CarEvent.Purchase ? "ID_SHARE_CAR_PURCHASE" : "ID_SHARE_CAR_UPGRADE", carID);
	}

	public static void ShareChallenge(Challenge challenge, Highscore best)
	{
		if (challenge != null && best != null)
			set("ID_SHARE_CHALLENGE", challenge.Name, best.GetPlayerName, best.GetScoreText());
	}

	/// <summary>Hands out the waiting text once.</summary>
	public static string Take()
	{
		string message = Pending;
		Pending = null;
		return message;
	}

	static void set(string key, params object[] args)
	{
		Pending = string.Format(Translation.Translate(key), args);
	}
}
