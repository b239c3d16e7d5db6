/*
 * Boat-challenge pre-screen that keeps the base challenge setup and supplies its own
 * success-message translation key.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeBoatPreScreen : ChallengePreScreenBase
{
	protected override string ChallengeSuccess
	{
		get{ return "POST_RESULT_BOAT_RESULT_COMPLETE";}
    }

    protected override void OnSetChallenge()
    {
        base.OnSetChallenge();

        Challenge.Boat challenge = Challenge as Challenge.Boat;
    }
}
