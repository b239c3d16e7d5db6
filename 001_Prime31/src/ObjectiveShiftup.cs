/*
 * Tracks the highest gear reached in a race and completes once it meets the goal gear. It listens
 * to RaceScene gear changes from Initialize until completion or disable.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New Achieve Gear.asset", menuName = "Objectives/Achieve Gear")]
public class ObjectiveShiftup : ObjectiveBase
{
	private int highestGear;

	private int getGearToComplete = 2;

	public override bool Completed()
	{
		return getGearToComplete <= highestGear;
	}

	public override void Initialize(float value)
	{
		// The goal is rounded to the nearest gear, so 3.6 becomes 4; without Initialize it stays
		// 2.
		getGearToComplete = Mathf.RoundToInt(value);
		if (!(Delegator.I.CurrentScene is RaceScene))
		{
			Debug.LogError("Shift up objective is limited to RaceScene");
		}
		else
		{
			RaceScene.OnGearChanged += onGearChanged;
		}
	}

	private void OnDisable()
	{
		RaceScene.OnGearChanged -= onGearChanged;
	}

	private void onGearChanged(int currentGear)
	{
		highestGear = Mathf.Max(highestGear, currentGear);
		if (Completed())
		{
			Debug.Log(string.Format("Secondary objective {0} completed. ", base.name));
			// Listening stops once the goal is met, so with goal 3 and gears 1, 3, 5 the reported
			// value stays at 3.
			RaceScene.OnGearChanged -= onGearChanged;
		}
		if (OnValueChanged != null)
		{
			OnValueChanged(highestGear);
		}
	}

	public override bool IsGameModeValid()
	{
		return DataMaster.I.CurrentLevelType == LevelScenes.RaceLevel && Game.I.GameMode == GAMEMODE.STANDARD;
	}

	public override OBJECTIVE_TYPE GetObjectiveType()
	{
		return OBJECTIVE_TYPE.SHIFT_UP;
	}

	public override int GetObjectiveGoalAmount()
	{
		return getGearToComplete;
	}

	public override int GetObjectiveCurrentAmount()
	{
		return highestGear;
	}
}
