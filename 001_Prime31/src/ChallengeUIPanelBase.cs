/*
 * Base for challenge panels. Setup shows the panel, listens for scene changes and assigns the
 * challenge, which calls the subclass's OnSetChallenge. It then sets the translated name and,
 * while the challenge is active, ticks a countdown. The navigation methods hide the panel and open
 * the browser, rival list, map or garage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public abstract class ChallengeUIPanelBase : MonoBehaviour
{
	public Text ChallengeName;
	public Text TimeRemaining;
	public float UpdateTimeInterval = 0.2f;
	public string ChallengeTimerEnding = "CHALLENGE_TIMER_ENDING";
	public Coroutine SetupCoroutine;

	[Header("For disabling the start button if the challengetime is over.")]
	public Button StartButton;
	Challenge _challenge;
	protected Challenge Challenge
	{
		get{ return _challenge; }
		set{ 
			_challenge = value;
			OnSetChallenge();
		}
	}

	protected abstract void OnSetChallenge();

	public bool Visible
	{
		// Toggles the children only; the panel object itself stays active.
		set
		{
			foreach (Transform child in transform)
			{
				child.gameObject.SetActive(value);
			}
		}
	}
		
	protected virtual void OnEnable()
	{
		// Moves the panel to the end of its parent so it draws on top, then puts the information
		// display above it.
		transform.SetAsLastSibling();

		if (GameUIInformationDisplay.I)
		{
			GameUIInformationDisplay.I.transform.SetAsLastSibling();
		}
	}

	public void Setup(Challenge chal)
	{
		// A pending SetupAfter stored in SetupCoroutine is stopped, so an earlier delayed setup
		// cannot override this one.
		if (SetupCoroutine != null)
		{
			StopCoroutine(SetupCoroutine);
			SetupCoroutine = null;
		}

		gameObject.SetActive(true);
		Visible = true;

		Delegator.I.onSceneSetActive += onSceneChanged;
		Challenge = chal;

		if (ChallengeName)
		{
			ChallengeName.text = Translation.Translate(chal.Name);
		}
		if (chal.IsActive())
		{
			StartCoroutine(updateTimeRemaining());
		}
	}

	public IEnumerator SetupAfter(Challenge chal, float delay)
	{
		yield return new WaitForSeconds(delay);
		Setup(chal);
	}

	void onSceneChanged(Scene s)
	{
		// Only a return to the map ends the subscription and hides the panel; other scene changes
		// keep it.
		if (DataMaster.I.CurrentLevelType == LevelScenes.MapScene)
		{
			Delegator.I.onSceneSetActive -= onSceneChanged;
			gameObject.SetActive(false);
		}
	}

	public void ReturnToMap()
	{
		DataMaster.I.SelectedChallenge = null;

		if (DataMaster.I.CurrentLevelType != LevelScenes.MapScene)
		{
			Delegator.I.TryLoadMapScene();
		}

		gameObject.SetActive(false);
	}
	public void GoToGarage()
	{
		Delegator.I.TryLoadGarage();
		gameObject.SetActive(false);
	}

	IEnumerator updateTimeRemaining()
	{
		// Once the end time passes, the loop ends and the text keeps its last value.
		while (Challenge.EndTime > DataMaster.UtcNow.Ticks)
		{
			if (TimeRemaining)
			{
				TimeRemaining.text = string.Format(Translation.Translate(ChallengeTimerEnding), DataMaster.I.TimeSpanToText(new System.TimeSpan(Challenge.EndTime - DataMaster.UtcNow.Ticks), true));
			}

			yield return new WaitForSeconds(UpdateTimeInterval);
		}
	}

	public void ReturnToBrowser()
	{
		gameObject.SetActive(false);
		UIHelper.OpenChallengeBrowser(Challenge.IsMultiplayer);

		if (DataMaster.I.CurrentLevelType != LevelScenes.MapScene)
		{
			Delegator.I.TryLoadMapScene();
		}
	}
	public void ReturnToRivallist()
	{
		gameObject.SetActive(false);
		UIHelper.LoadChallengeRivalList(Challenge);
	}
	public void LoadChallenge()
	{
		if (Challenge == null)
		{
			Debug.LogError("Challenge was null.");
			gameObject.SetActive(false);
			return;
		}

		gameObject.SetActive(false);

		// Set before loading, since score texts read DataMaster.I.SelectedChallenge.
		DataMaster.I.SelectedChallenge = Challenge;

		Game.I.LoadChallenge(Challenge, () =>
		{
			UIHelper.LoadChallengeRivalList(Challenge);
		});
	}
}
