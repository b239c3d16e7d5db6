using UnityEngine;

//  Description:
//  What the map's rotaries share: the level the player has reached and clamping of counts.
//

public class RotaryBase : MonoBehaviour {
	//  Newest level the player has unlocked; rotaries open from RotaryHandler.firstLevel on
	public int CurrentLevel { get => DataMaster.I.CurrentPlayer.UnlockedLevels.Count; }

	//  argValue clamped to argMin..argMax
	public int LimitToRange(int argValue, int argMin, int argMax) => Mathf.Clamp(argValue, argMin, argMax);
}
