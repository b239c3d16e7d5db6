/*
 * A boat challenge asset, made from the editor's asset menu, that names the boat distance
 * highscore as its score type and holds a time limit.
 */
using UnityEngine;
using System;

[Serializable]
[CreateAssetMenu(fileName = "New Challenge Toybota Distance.asset", menuName = "Challenges/Challenge Toybota (Distance)")]
[HowTo(typeof(ChalBoatDistance))]
[PreScreen(typeof(ChalBoatDistance))]
[ChallengeElement(typeof(ChalBoatDistance))]
public class ChalBoatDistance : Challenge.Boat {
    public float TimeLimit = 45f;

	public override Type GetScoreType() {
		return typeof(Highscore.Boat.Distance);
	}

	public override Type GetLevelSubType() {
		throw new NotImplementedException();
	}
}
