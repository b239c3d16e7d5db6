using System;
using System.Collections.Generic;

//  Description:
//  An entry drawn at random in proportion to its weight (see RotaryRewards).
//

[Serializable]
public class WeightedRewardBase {
	public int weight = 1; //  Chance relative to the other entries; 0 is never drawn

	//  Draws an index with chance weight / sum of weights; -1 when no entry has a weight
	public static int PickIndex<T>(IList<T> argEntries) where T : WeightedRewardBase {
		int tTotal = 0;
		if (argEntries != null) {
			foreach (T dEntry in argEntries) tTotal += Math.Max(0, dEntry.weight);
		}
		if (tTotal <= 0) return -1;

		int tRoll = UnityEngine.Random.Range(0, tTotal);
		for (int iEntry = 0; iEntry < argEntries.Count; iEntry++) {
			tRoll -= Math.Max(0, argEntries[iEntry].weight);
			if (tRoll < 0) return iEntry;
		}
		return -1;
	}
}
