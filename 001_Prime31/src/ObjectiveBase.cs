/*
 * Defines what every objective asset supplies: its type, goal and current amounts, setup from one
 * float, a completion test and a game-mode check, plus localisation keys for each screen.
 */
using UnityEngine;

public abstract class ObjectiveBase : ScriptableObject
{
	public enum OBJECTIVE_MODE
	{
		CUMULATIVE_AMOUNT,
		LONGEST_AMOUNT
	}

	public enum OBJECTIVE_TYPE
	{
		UNKNOWN,
		RED,
		GREEN,
		BLUE,
		PURPLE,
		SHIFT_UP
	}

	public OBJECTIVE_MODE OrbsMode;

	public string ObjectiveID;

	public Delegator.Action<int> OnValueChanged;

	/// <summary>
	/// Each format is translated first, then filled with the current amount as {0} and the goal as
	/// {1}.
	/// </summary>
	[Header("{0}=Completed amount {1}=Required amount")]
	public string PreScreenFormat = "ID_PRE_FORMAT{0}/{1}";

	public string PreScreenPanelFormat = "ID_RESULT_FORMAT{0}/{1}";

	public string ResultScreenFormat = "ID_RESULT_FORMAT{0}/{1}";

	public string OnFailureText = "ID_OBJECTIVE_FAILED";

	public abstract OBJECTIVE_TYPE GetObjectiveType();

	public abstract int GetObjectiveGoalAmount();

	public abstract int GetObjectiveCurrentAmount();

	public abstract void Initialize(float value);

	public abstract bool Completed();

	public abstract bool IsGameModeValid();
}
