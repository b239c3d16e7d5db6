/*
 * A Dunsfold challenge asset, made from the editor's asset menu, whose score type is the Dunsfold
 * burnout highscore and whose level subtype is GMDunsRT.
 */
using UnityEngine;
using System;

[Serializable]
[CreateAssetMenu(fileName = "New Challenge Burnout.asset", menuName = "Challenges/Challenge Burnout")]
[HowTo(typeof(ChalDunsBurnout))]
[PreScreen(typeof(ChalDunsBurnout))]
[ChallengeElement(typeof(ChalDunsBurnout))]
public class ChalDunsBurnout : Challenge.Dunsfold {
	public override Type GetScoreType() {
		return typeof(Highscore.Dunsfold.Burnout);
	}

	public override Type GetLevelSubType() {
		return typeof(GMDunsRT);
	}
}
