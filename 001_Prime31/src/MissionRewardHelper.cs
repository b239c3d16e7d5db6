using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the mission reward popup (MissionRewardUI) for the open quests that reached their target, one
/// reward type per target slot, and takes the paid quests out of PlayerData.openQuests. The popup closes
/// through ClosePopup when its counters stop.
/// </summary>
public class MissionRewardHelper : MonoBehaviour
{
	public static MissionRewardHelper I;

	public GameObject popup; // holds the MissionRewardUI, inactive while nothing waits
	public bool showHand;

	private List<MissionRewardUI.Reward> shown = new List<MissionRewardUI.Reward>();

	private void Awake()
	{
		if (I == null)
		{
			I = this;
		}
	}

	// Quests completed before the launch are paid out once the game is up; those of a race at its end.
	private void Start()
	{
		TryShowCompletedQuests();
	}

	/// <summary>
	/// False when no completed quest could be shown.
	/// </summary>
	public bool TryShowCompletedQuests()
	{
		if (popup == null || DataMaster.I == null)
			return false;

		List<OpenQuest> quests = DataMaster.I.CurrentPlayer.openQuests;
		MissionRewardUI ui = null;
		bool any = false;

		foreach (OpenQuest q in new List<OpenQuest>(quests))
		{
			if (q.Progress < q.Target || shown.Contains(q.Reward))
				continue;

			if (ui == null)
			{
				popup.SetActive(true);
				ui = popup.GetComponentInChildren<MissionRewardUI>();
			}

			// A reward without its button or a free target slot waits for the next popup.
			if (ui == null || !ui.buttons.Exists(b => b.reward == q.Reward) || ui.targets.transform.childCount <= shown.Count)
				continue;

			ui.InitReward(q.Reward, (MissionRewardUI.Target)shown.Count, q.Amount, showHand);
			shown.Add(q.Reward);
			quests.Remove(q);
			any = true;
		}

		if (ui != null && !any && shown.Count == 0)
			popup.SetActive(false);

		return any;
	}

	public void ClosePopup()
	{
		shown.Clear();
		if (popup != null)
			popup.SetActive(false);
	}
}
