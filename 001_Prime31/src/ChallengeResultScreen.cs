/*
 * Shows a finished challenge's outcome. When a challenge is assigned, it ranks the local player,
 * turns that rank into stars and a reward line, and fills the placement and best-score texts; for
 * solo challenges it also sends analytics. Enabling it hides the stars and waits for any scroll-in
 * animation. It then reveals the stars, offers the share popup and runs the reward payouts in
 * sequence. With an animator, ScrollOut returns to the browser once the exit animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeResultScreen : ChallengeUIPanelBase
{
	public Animator WindowScrollAnimator;
	public string WindowAnimatorScrollInState = "FADE_IN";
	public string WindowAnimatorScrollOutState = "SCROLL_OUT";

	/// <summary>
	/// Animator state hashes are built once in Awake from the state name fields, so changing those
	/// strings later has no effect.
	/// </summary>
	int scrollInHash;
	int scrollOutHash;

	public CanvasGroup CG;
	Coroutine fade;

	public float FadeSpeed = 4;

	public Text PlacementText;
	public string PlacementTranslation;

	public string WonTextTranslationID;
	public string CompletedTextTranslationID;

	int starState;
	int stars = 3;
	public float StarAnimationDelay = 0.5f;
	public float SharePopupActivationDelay = 0.5f;
	public string StarAnimationStateName = "StarsEarned";
	public List<GameObject> StarObjects = new List<GameObject>();

	int playerPosition;
	public HighscoreListRewardLine RewardLine;

	public HighscoreListRewardLine BestScoreLine;
	public Text BestScoreName;
	public Text BestScore;
	public string BestScoreTranslation = "BEST_SCORE";
	Highscore bestScoreOwner;
	/// <summary>
	/// Analytics value, set to 1 once the local player is found to own the best score.
	/// </summary>
	float playerHasBestScore = 0f;

	private void Awake()
	{
		starState = Animator.StringToHash(StarAnimationStateName);

		scrollInHash = Animator.StringToHash(WindowAnimatorScrollInState);
		scrollOutHash = Animator.StringToHash(WindowAnimatorScrollOutState);
	}

	protected override void OnSetChallenge()
	{
		Highscore playerData = Challenge.Names.Find(o => o.PlayerID == Highscore.LocalPlayerID);
		stars = 3;

		// Sorting uses Highscore.CompareTo, so index 0 holds the highest score and playerPosition
		// is the local player's zero-based rank, or -1 if absent.
		var placement = Challenge.GetHighscores();
		placement.Sort();
		playerPosition = placement.FindIndex(o => o.PlayerID == Highscore.LocalPlayerID);

		bool throughTheRoof = true;
		if (playerData != null)
		{
			// Each reward whose Position the player did not beat costs a star, and the first one
			// beaten fills RewardLine. Example: positions 1, 3 and 10 with playerPosition 2 give 2
			// stars and the completed text.
			for (int i = 0; i < Challenge.Rewards.Length; i++)
			{
				if (playerPosition < Challenge.Rewards[i].Position)
				{
					RewardLine.MyParticleRoot = transform;
					RewardLine.Setup(Challenge.Rewards[i], 0, GetType());
					RewardLine.ReadyForRewarding();
					break;
				}
				else
				{
					Debug.Log("Deducting stars: " + playerPosition + " " + Challenge.Rewards[i].Position + " stars: "+ stars);
					throughTheRoof = false;
					stars--;
					continue;
				}
			}
		}

		if (TimeRemaining)
		{
			TimeRemaining.text = Translation.Translate(throughTheRoof ? WonTextTranslationID : CompletedTextTranslationID);
		}

		if (PlacementText)
		{
			// Shown one-based: rank index 2 among 10 entries gives the arguments "3" and 10.
			PlacementText.text = string.Format(Translation.Translate(PlacementTranslation), (playerPosition + 1).ToString(), placement.Count);
		}

		Highscore bestScore = Challenge.GetBestScore();
		bestScoreOwner = Challenge.Names.Find(o => o.PlayerID == bestScore.PlayerID);

		// Sharing is offered only when the star count reaches the number of star objects.
		ShareChallenge(stars >= StarObjects.Count);

		if (BestScore)
		{
			BestScore.text = bestScoreOwner.GetScoreText();
		}
		if (BestScoreName)
		{
			BestScoreName.text = bestScoreOwner.PlayerName;
		}

		if (BestScoreLine)
		{
			// Challenge.BestScore serves as both the visibility flag and the setup data, and the
			// line only pays out for the local player.
			BestScoreLine.gameObject.SetActive(Challenge.BestScore);
			if (Challenge.BestScore)
			{
				BestScoreLine.MyParticleRoot = transform;
				BestScoreLine.Setup(Challenge.BestScore, 0, GetType());

				if (bestScore.PlayerID == Highscore.LocalPlayerID)
				{
					BestScoreLine.ReadyForRewarding();
					playerHasBestScore = 1f;
				}
			}
		}

		if (!Challenge.IsMultiplayer)
		{
			AnalyticsHandler.I.TrySendToGameAnalytics("Challenges_V2:SoloChallengeResults:" + Challenge.Name + ":Stars", stars);
			AnalyticsHandler.I.TrySendToGameAnalytics("Challenges_V2:SoloChallengeResults:" + Challenge.Name + ":Position", playerPosition);
			AnalyticsHandler.I.TrySendToGameAnalytics("Challenges_V2:SoloChallengeResults:" + Challenge.Name + ":HasBestResult", playerHasBestScore);
		}
    }

	protected override void OnEnable()
	{
		base.OnEnable();

		// Stars are hidden first, so each showing reveals them again from none; without an
		// animator the reveal starts at once.
		ResetObjects();

		if (WindowScrollAnimator)
		{
			WindowScrollAnimator.Play(scrollInHash);
			StartCoroutine(waitScrollInToFinish());
		}
		else
		{
			StartCoroutine(starRoutine());
		}
	}

	void ShareChallenge(bool aValue)
	{
		if (aValue)
		{
			ShareMessages.ShareChallenge(Challenge, bestScoreOwner);
		}
	}

	/// <summary>
	/// Reveals up to stars star objects, one per StarAnimationDelay, then offers sharing. If a
	/// popup opened, it waits until FbPopupUI.I is gone, then runs the reward payout and, for the
	/// best-score owner, the best-score payout.
	/// </summary>
	IEnumerator starRoutine()
	{
		if (StarObjects != null && fade == null)
		{
			for (int i = 0; i < StarObjects.Count && i < stars; i++)
			{
				yield return new WaitForSeconds(StarAnimationDelay);
				StarObjects[i].SetActive(true);
			}
		}

		yield return new WaitForSeconds(SharePopupActivationDelay);
		bool shouldWaitForSharePopupToFinish = WebShare.I.ShowFbShare(stars >= StarObjects.Count);
		if (shouldWaitForSharePopupToFinish)
		{
			yield return new WaitUntil(() => FbPopupUI.I == null);
		}
		yield return RewardLine.StartRewardingPlayer();

		if (bestScoreOwner.PlayerID == Highscore.LocalPlayerID)
		{
			yield return BestScoreLine.StartRewardingPlayer();
		}
	}
	public void ScrollOut()
	{
		if (WindowScrollAnimator)
		{
			WindowScrollAnimator.Play(scrollOutHash);
			StartCoroutine(waitScrollOutToFinish());
		}

		GameUIInformationDisplay.I.RefreshData();
	}

	IEnumerator waitScrollInToFinish()
	{
		// Play switches state on a later frame, so this first waits until the animator is really
		// in the scroll-in state, then until it has played through once.
		while (WindowScrollAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != scrollInHash)
		{
			yield return null;
		}

		while (WindowScrollAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
		}

		StartCoroutine(starRoutine());
	}
	IEnumerator waitScrollOutToFinish()
	{
		while (WindowScrollAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash != scrollOutHash)
		{
			yield return null;
		}

		while (WindowScrollAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
		{
			yield return null;
		}

		ReturnToBrowser();
	}

	public void ResetObjects()
	{
		foreach (var obj in StarObjects)
		{
			obj.SetActive(false);
		}
	}
}
