using UnityEngine;

//  Description:
//  The spinner on the map. It arms on the newest level once the player has reached firstLevel and stays
//  armed (PlayerData.spinnerLevel) until it is spun.
//

public class SpinnerTarget : MonoBehaviour {
	public static SpinnerTarget I; //  Singleton

	public int firstLevel = 1; //  Unlocked levels the player needs before the spinner arms

	private void Awake() {
		if (I == null) I = this;
	}

	//  Called when a level unlocks: arms the spinner on that level unless it is still armed
	public void InitUnlocker() {
		PlayerData tPlayer = DataMaster.I.CurrentPlayer;
		int tLevel = tPlayer.UnlockedLevels.Count;
		if (tLevel < firstLevel) return;
		if (tPlayer.spinnerLevel == null) tPlayer.spinnerLevel = new PlayerData.SpinnerLevel();
		if (tPlayer.spinnerLevel.enabled) return;

		tPlayer.spinnerLevel.levelNo = tLevel;
		tPlayer.spinnerLevel.utcTick = DataMaster.UtcNow.Ticks;
		tPlayer.spinnerLevel.enabled = true;
	}

	//  Called when the player's progress is reset
	public void ResetData() {
		DataMaster.I.CurrentPlayer.spinnerLevel = new PlayerData.SpinnerLevel();
		DataMaster.I.CurrentPlayer.spinnerSeed = 0;
	}
}
