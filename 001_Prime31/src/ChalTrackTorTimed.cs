/*
 * A TrackTor challenge asset, made from the editor's asset menu under the TrakTor label, that
 * names the timed TrakTor highscore as its score type.
 */
using UnityEngine;
using System;

[Serializable]
[CreateAssetMenu(fileName = "New Challenge TrackTor Timed.asset", menuName = "Challenges/Challenge TrakTor (Timed)")]
[HowTo(typeof(ChalTrackTorTimed))]
[PreScreen(typeof(ChalTrackTorTimed))]
[ChallengeElement(typeof(ChalTrackTorTimed))]
public class ChalTrackTorTimed : Challenge.TrackTor {
	public override Type GetScoreType() {
		return typeof(Highscore.TrakTor.Timed);
	}

	public override Type GetLevelSubType() {
		throw new NotImplementedException();
	}
}
