/*
 * A Robin challenge asset, made from the editor's asset menu, that names the timed Robin highscore
 * as its score type.
 */
using UnityEngine;
using System;

[Serializable]
[CreateAssetMenu(fileName = "New Challenge Robin Timed.asset", menuName = "Challenges/Challenge Robin (Timed)")]
[HowTo(typeof(ChalRobinTimed))]
[PreScreen(typeof(ChalRobinTimed))]
[ChallengeElement(typeof(ChalRobinTimed))]
public class ChalRobinTimed : Challenge.Robin {
	public override Type GetScoreType() {
		return typeof(Highscore.Robin.Timed);
	}

	public override Type GetLevelSubType() {
		throw new NotImplementedException();
	}
}
