using System;

/// <summary>
/// What the game reports for quests. Each report advances the player's open quests whose Message is the
/// report's name and whose Param (when set) is its argument; a quest that reaches its Target waits in
/// openQuests until MissionRewardHelper pays it out.
/// </summary>
public class QuestMessages
{
	public static readonly QuestMessages I = new QuestMessages();

	/// <summary>
	/// Counts only finished levels, those with at least one medal; Param is the level. The race is over, so the
	/// quests completed in it are paid now.
	/// </summary>
	public void CompletedLevel(int level, int medal)
	{
		if (medal > 0)
			Advance("CompletedLevel", level.ToString(), 1);
		if (MissionRewardHelper.I != null)
			MissionRewardHelper.I.TryShowCompletedQuests();
	}

	public void CarUpgraded() { Advance("CarUpgraded", string.Empty, 1); }

	public void FuelUpgraded() { Advance("FuelUpgraded", string.Empty, 1); }

	public void UnlockedThing() { Advance("UnlockedThing", string.Empty, 1); }

	/// <summary>Param is the trick's id.</summary>
	public void TrickUsed(string trickId) { Advance("TrickUsed", trickId, 1); }

	/// <summary>Param is the finishing position.</summary>
	public void ChallengeFinished(int position) { Advance("ChallengeFinished", position.ToString(), 1); }

	/// <summary>Param is the orb colour index; counts the orbs.</summary>
	public void OrbsPicked(int colorIndex, int count) { Advance("OrbsPicked", colorIndex.ToString(), count); }

	/// <summary>Counts the gears shifted up.</summary>
	public void ShiftUpPicked(int gears) { Advance("ShiftUpPicked", string.Empty, gears); }

	public void GaugeFilled(int count) { Advance("GaugeFilled", string.Empty, count); }

	/// <summary>Counts the orbs picked in the tractor challenge.</summary>
	public void TrakTorDriven(int picked) { Advance("TrakTorDriven", string.Empty, picked); }

	/// <summary>Counts the distance; the coins count for CoinsCollected.</summary>
	public void BurnoutDriven(int distance, int coins)
	{
		Advance("BurnoutDriven", string.Empty, distance);
		Advance("CoinsCollected", string.Empty, coins);
	}

	/// <summary>Counts the distance; the coins count for CoinsCollected.</summary>
	public void ToybotaSailed(int distance, int coins)
	{
		Advance("ToybotaSailed", string.Empty, distance);
		Advance("CoinsCollected", string.Empty, coins);
	}

	void Advance(string message, string param, int amount)
	{
		if (amount <= 0 || DataMaster.I == null || DataMaster.I.CurrentPlayer == null)
			return;

		bool completed = false;
		foreach (OpenQuest q in DataMaster.I.CurrentPlayer.openQuests)
		{
			if (q.Message != message || q.Progress >= q.Target || (!string.IsNullOrEmpty(q.Param) && q.Param != param))
				continue;

			q.Progress = Math.Min(q.Target, q.Progress + amount);
			completed |= q.Progress >= q.Target;
		}

		// A quest completed during a race waits for its end (CompletedLevel).
		if (completed && MissionRewardHelper.I != null && Game.I.state != GameStates.GameLevel)
			MissionRewardHelper.I.TryShowCompletedQuests();
	}
}
