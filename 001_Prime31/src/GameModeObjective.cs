/*
 * Hooks the scene's pre-result event so a race only counts as complete when the additional
 * objectives are completed as well.
 */
using UnityEngine;

public class GameModeObjective : ObjectiveComponent
{
	protected override void Awake()
	{
		base.Awake();
		if (base.enabled)
		{
			SceneBase.onBeforeResultSet += onSecondaryObjectiveConditions;
		}
	}

	private void onSecondaryObjectiveConditions(ResultHandler.PostResultData data)
	{
		data.RaceComplete &= AdditionalObjectives.IsCompleted;
		if (!data.RaceComplete)
		{
			// An incomplete result also has its MedalEarner zeroed.
			data.MedalEarner = 0;
		}
	}

	private void OnDestroy()
	{
		if ((bool)ObjectiveAnchorUI.I)
		{
			ObjectiveAnchorUI.I.ClearObjectiveIngameUIs();
		}
		// Unhooking keeps a destroyed component from being called for later results.
		SceneBase.onBeforeResultSet -= onSecondaryObjectiveConditions;
	}
}
