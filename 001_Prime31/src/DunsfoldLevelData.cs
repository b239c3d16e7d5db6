/*
 * Serializable per-level settings for the Dunsfold race: coin spawn distances, race length,
 * failure time, the player car, and target times for the ghosts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DunsfoldLevelData : BaseLevelData {

	public List<int> SpawnCoinsAtDistance;

	[Header("index 0 = gold, 1 = silver, 2 = bronze.. gl hf, kthxbye")]
	public List<LinearGhost> LinearGhosts;

	public int Distance = 1000;

	public float FailureTime = 70;

	[Header("Singleplayer cccCCcccCar")]
	public string CarID = "RELIANT_ROBIN";
	public int CarPerfromance = 80;

	[System.Serializable]
	public struct LinearGhost : IComparable<LinearGhost>
	{
		public int CarPerformance;
		public float DriveTime;
		public string CarID;
		public int CompareTo(LinearGhost other)
		{
			// This orders by DriveTime ascending, so after List.Sort the fastest ghost sits at
			// index 0.
			return -other.DriveTime.CompareTo(this.DriveTime);
		}
	}
}
