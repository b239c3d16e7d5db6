/*
 * Pre-challenge screen for a Robin challenge that adds the mission time to the base setup and
 * finishes loading when start is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeRobinPreScreen : ChallengePreScreenBase
{
	public Text MissionTime;
	public string MissionTimeTranslation;

	protected override string ChallengeSuccess { get { return "POST_RESULT_ROBIN_RESULT_COMPLETE"; } }

	protected override void OnSetChallenge()
	{
		base.OnSetChallenge();

		var robinChallenge = Challenge as Challenge.Robin;

		if (MissionTime)
		{
			MissionTime.text = string.Format(Translation.Translate(MissionTimeTranslation), (robinChallenge.RobinLevelData.MissionTime));
		}
	}

	protected override void startButtonPressedEvent()
	{
		Game.I.LoadingDone(false);
	}
}
