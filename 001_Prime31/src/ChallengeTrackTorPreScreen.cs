/*
 * Pre-challenge screen for a TrackTor challenge that adds the mission time and turnip target to
 * the base setup and finishes loading on start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeTrackTorPreScreen : ChallengePreScreenBase
{
    public Text MissionTime;
    public string MissionTimeTranslation;
	public OurUIText MissionObjective;

    /// <summary>
    /// Picks the result key from the current scene's stars, where any star counts as complete.
    /// </summary>
    protected override string ChallengeSuccess { get {
			if (Delegator.I.CurrentScene.GetStars() > 0)
			{
				return "POST_RESULT_TRACKTOR_RESULT_COMPLETE";
			}

			return "POST_RESULT_TRACKTOR_RESULT_FAILED";
		} }

    protected override void OnSetChallenge()
    {
        base.OnSetChallenge();

		var trackTorChallenge = Challenge as Challenge.TrackTor;

		if (MissionTime)
		{
			MissionTime.text = string.Format(Translation.Translate(MissionTimeTranslation), (trackTorChallenge.TrackTorLevelDatam.MissionTime));
		}

		if (MissionObjective)
		{
			MissionObjective.SetText(MissionObjective.text, trackTorChallenge.TrackTorLevelDatam.TurnipAmount.ToString());
		}
	}

    protected override void startButtonPressedEvent()
    {
        Game.I.LoadingDone(false);
    }
}
