/*
 * Runs the shared Dunsfold pre-screen setup, then casts the challenge to its burnout type.
 */
using UnityEngine;

public class ChallengeDunsfoldBurnoutPreScreen : ChallengeDunsfoldPreScreen {
	protected override void OnSetChallenge() {
		base.OnSetChallenge();
		var burnout = (ChalDunsBurnout)Challenge;
		if (burnout == null)
			return;
	}
}
