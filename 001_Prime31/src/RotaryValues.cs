using System;

//  Description:
//  State of one rotary as RotaryHandler keeps it and saves it (PlayerData.RotaryData).
//

[Serializable]
public class RotaryValues {
	public int rotaryId;
	public int vehicles; //  Vehicles standing in the rotary
	public bool rewarded; //  Emptied and its pick-up reward not yet collected
}
