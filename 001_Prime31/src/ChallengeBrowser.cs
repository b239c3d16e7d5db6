using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeBrowser : MonoBehaviour {
	static ChallengeBrowser instance;
	public bool IsMultiPlayer { get; set; }
	public AnimationCurve centeringCurve;
	List<Challenge> challenges;

	Coroutine cRoutine;

	VerticalLayoutGroup vlg;
	ScrollRect scrollRect;
	float startPos, scrolPos, distance;
	bool isRewarding;

	//class because struct needs to implement nullchecker
	//enum doesn't work since it doesn't need a nullchecker
	//might as well keep the two types together for easier workflow
	public class ElementComparisons {
		public Type ChallengeType;
		public Type ElementType;
		public ChallengeElement Element;

		public ElementComparisons(ChallengeElement element, Type challengeType, Type elementType) {
			ChallengeType = challengeType;
			ElementType = elementType;
			Element = element;
		}

		public static implicit operator bool(ElementComparisons ec) {
			return ec != null;
		}
	}

	public List<ElementComparisons> activeElements = new List<ElementComparisons>();
	public List<ElementComparisons> inactiveElements = new List<ElementComparisons>();

	[Header("Demo animation things")]
	public float ScrollRectYPos;
	public bool playing;

	Animator demoAnimator;
	const string PREF_DEMO_KEY = "CHALLENGE_DEMO_PLAYED";

	void Awake() {
		instance = this;
		initScrollRect();
	}

	public void DemoAnimationDone() {
		playing = false;
	}

	private void demoAnimation() {
		demoAnimator = gameObject.GetComponent<Animator>();
		if (!demoAnimator)
			return;

		var played = PlayerPrefs.HasKey(PREF_DEMO_KEY);

		// The key is written right away, so the demo plays at most once per device, even if it is
		// cut short.
		demoAnimator.enabled = !played;
		PlayerPrefs.SetInt(PREF_DEMO_KEY, 1);

		if (!played) {
			playing = true;
			StartCoroutine(demoAnimationRoutine());
		}
	}

	IEnumerator demoAnimationRoutine() {
		// Holds the list at ScrollRectYPos until DemoAnimationDone clears the flag, so the demo
		// keeps a fixed view.
		while (playing) {
			scrollRect.normalizedPosition = new Vector2(scrollRect.normalizedPosition.x, ScrollRectYPos);
			yield return null;
		}
	}

	void initScrollRect() {
		if (!scrollRect) {
			scrollRect = GetComponentInChildren<ScrollRect>();
		}
	}

	//blocks the inertia of the scroll rect
	//at the moment the velocity is too low when it's fake scrolling
	//results in failure of certain things
	IEnumerator centeringRoutine() {
		// Reads the last key directly, so the curve needs at least one key or this throws.
		var blendLength = centeringCurve.keys[centeringCurve.length - 1].time;
		var lastPos = scrollRect.verticalNormalizedPosition;
		var direction = Mathf.Sign(scrollRect.velocity.y);

		var slotPos = centerDeviation;

		var landPos = 0f;
		var trimPos = 0f;

		// Wait while the real drag inertia is still above captureVelocity, and stop early if the
		// content is pulled past either end (position outside 0..1).
		while (captureVelocity < Mathf.Abs(scrollRect.velocity.y)) {
			lastPos = scrollRect.verticalNormalizedPosition;
			if (lastPos > 1 || lastPos < 0) break;
			yield return null;
		}

		//I hate this for the same reason: the velocity is too low
		//create some artifical inertia to keep it scrolling
		if (Mathf.Abs(scrollRect.velocity.y) < captureVelocity) {
			var vel = scrollRect.velocity;
			vel.y = captureVelocity * direction;
			scrollRect.velocity = vel;
		}

		var childCount = 0;
		foreach (Transform child in scrollRect.content.transform) {
			if (child.gameObject.activeSelf) {
				childCount++;
			}
		}

		// Half the spacing between two active children in normalized units; with 5 active children
		// this is 1/10 = 0.1. With no active children this divides by zero and gives infinity.
		trimPos = 1f / (childCount * 2);

		// Follow the motion until the shifted position passes the nearest slot in the travel
		// direction. landPos is index / (childCount - 1); with 5 children and index 2, landPos is
		// 0.5.
		while (Mathf.Abs(scrollRect.velocity.y) > 0) {
			//keep the current scroll pos to calculate where we're going
			lastPos = scrollRect.verticalNormalizedPosition;

			//remove small portion to overshoot the scroll pos
			//otherwise it will be a mess since it lands on nearly all scroll positions, locking in
			lastPos -= trimPos * direction;

			//find the index of the content element
			//this will tell us where to go
			var index = Mathf.Round((childCount - 1) * lastPos);
			//calculate the next preset position

			landPos = childCount <= 1 ? 0 : Mathf.Clamp01((1f / (childCount - 1)) * index);

			if (direction > 0 && lastPos <= landPos) break;
			if (direction < 0 && lastPos >= landPos) break;
			yield return null;
		}

		//remember the current overshot position
		lastPos = scrollRect.verticalNormalizedPosition;

		//stop it if players do small distance drags, confuses them and makes them think they haven't scrolled
		if (distance > trimPos / 10) {
			while (Mathf.Abs(scrollRect.velocity.y) > 0) {
				lastPos = scrollRect.verticalNormalizedPosition;
				if (direction > 0 && lastPos <= (landPos - slotPos)) break;
				if (direction < 0 && lastPos >= (landPos + slotPos)) break;
				yield return null;
			}
		}

		//also why this part has the player bring the screen back to the scroll location
		var duration = 0f;
		// The curve is sampled by elapsed seconds, so blendLength is the time of its last key and
		// the blend ends where the curve ends.
		while (duration < blendLength) {
			duration += Time.deltaTime;
			scrollRect.verticalNormalizedPosition = Mathf.Lerp(lastPos, landPos, centeringCurve.Evaluate(duration));
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// simply stop the current routine if it's running and save the position
	/// </summary>
	public void OnBeginDrag() {
		//I hate it too
		if (cRoutine != null)
			StopCoroutine(cRoutine);

		startPos = scrollRect.verticalNormalizedPosition;
	}

	/// <summary>
	/// stop the scroll rect so it can stop smoothly and run the routine
	/// only the centering if the player scrolled only slightly
	/// </summary>
	public void OnEndDrag() {
		//I hate it
		if (cRoutine != null)
			StopCoroutine(cRoutine);

		//(re)calculate
		scrolPos = scrollRect.verticalNormalizedPosition;
		// distance is read later by centeringRoutine to tell a small drag from a real scroll.
		distance = Mathf.Abs(startPos - scrolPos);
		cRoutine = StartCoroutine(centeringRoutine());
	}

	public void Setup(bool isMultiplayer) {
		initScrollRect();
		DataMaster.I.SetChallengeActivity(false);
		DataMaster.I.SelectedChallenge = null;
		IsMultiPlayer = isMultiplayer;
		isRewarding = false;
		refresh(checkForChanges);
		gameObject.SetActive(true);

		transform.SetAsLastSibling();
		GameUIInformationDisplay.I.transform.SetAsLastSibling();

		if (scrollRect)
			scrollRect.verticalNormalizedPosition = 1f;

		// Called again after refresh: in multiplayer, refresh returns before the data arrives, and
		// the callback reaches checkForChanges only once loading is done.
		checkForChanges();
		demoAnimation();
	}

	void checkForChanges() {
		if (!Connection.I.PlayerIsAuthenticated())
			return;
		// isRewarding stops Update from starting a second reward while the highscore request is
		// pending. Only Setup resets it.
		if (isRewarding)
			return;

		var challengeToCheck = getChallengeToCheck();

		if (challengeToCheck)
			giveReward(challengeToCheck);
	}

	Challenge getChallengeToCheck() {
		Challenge challengeToCheck = null;

		// challengeToCheck is always null at this point, so only the finished count decides.
		if (!challengeToCheck && DataMaster.I.GetFinishedChallengeCount() > 0) {
			challengeToCheck = DataMaster.I.GetFinishedChallenge();
		}

		return challengeToCheck;
	}

	void giveReward(Challenge challengeToCheck) {
		isRewarding = true;
		DataMaster.I.SelectedChallenge = challengeToCheck;
		// A single player challenge keeps its scores itself, as HighscorePanel reads them.
		if (challengeToCheck.IsMultiplayer) challengeToCheck.TryGetHighscoresMultiplayer(RewardPlayer);
		else RewardPlayer(challengeToCheck);
	}

	void RewardPlayer(Challenge finishedChallenge) {
		if (finishedChallenge.IsMultiplayer) Highscore.LocalPlayerID = Connection.I.GetServerUserID;
		var reward = finishedChallenge.GetRewardByID(Highscore.LocalPlayerID);
		if (reward) {
			PlayerRewarder.I.RewardPlayer(reward);
			QuestMessages.I.ChallengeFinished(reward.Position);
		} else {
			Debug.LogError("No reward?? @ " + finishedChallenge._id);
		}

		var score = finishedChallenge.GetBestScore();
		// The best-score reward is given on top of the position reward, only when the local player
		// holds the top score.
		if (score.PlayerID == Highscore.LocalPlayerID && finishedChallenge.BestScore) {
			PlayerRewarder.I.RewardPlayer(finishedChallenge.BestScore);
		}

		DataMaster.I.SavePlayer(false);
		UIHelper.OpenChallengeResultScreen(finishedChallenge);
	}


	/// <summary>
	/// Polls every frame so challenges that finish while the browser is open are rewarded.
	/// </summary>
	void Update() {
		checkForChanges();
	}

	void disablePanel() {
		gameObject.SetActive(false);
	}

	void CreateElements() {
		for (int i = 0; i < challenges.Count; ++i) {
			var ec = getElementComparison(challenges[i]);
			// Sibling order follows the sorted list, so the snap index maps to the same challenge.
			ec.Element.transform.SetSiblingIndex(i);
			ec.Element.gameObject.SetActive(true);
			ec.Element.Setup(challenges[i], disablePanel);
			activeElements.Add(ec);
		}
	}

	void refresh(Delegator.Action onRefresh) {
		clearElements();
		if (!IsMultiPlayer) {
			challenges = DataMaster.I.TryGetSinglePlayerChallenges();
			challenges.Sort();
			CreateElements();
			onRefresh();
		} else {
			var closed = UIHelper.OpenConnectingPopup(() => {
				gameObject.SetActive(false);
			});
			Connection.I.RunWhenAuthenticated(delegate {
				DataMaster.I.TryGetChallenges((c) => {
					challenges = new List<Challenge>(c);
					challenges.Sort();
					CreateElements();
					onRefresh();
					closed();
				});
			});
		}
	}

	public void CalculateContentSize() {
		if (!this || !scrollRect) return;

		if (!vlg) {
			vlg = scrollRect.content.GetComponent<VerticalLayoutGroup>();
		}

		if (!vlg) {
			Debug.LogError("I made a booboo... -___-");
		}

		float elementHeight = 0;
		// Padding of half the viewport minus half an element lets the first and last items sit at
		// the centre.
		if (0 < activeElements.Count && activeElements[0]) {
			var rt = activeElements[0].Element.GetComponent<RectTransform>();
			if (rt) {
				elementHeight = rt.rect.height / 2f;
			}
		}

		var parentRT = scrollRect.content.parent as RectTransform;
		vlg.padding.bottom = Mathf.RoundToInt(parentRT.rect.height / 2f - elementHeight);
		vlg.padding.top = Mathf.RoundToInt(parentRT.rect.height / 2f - elementHeight);
		scrollRect.verticalNormalizedPosition = 1f;
	}


	ElementComparisons getElementComparison(Challenge chal) {
		// Reuses a pooled element made for the same challenge class. New elements are parented to
		// the content without keeping world position.
		var ec = inactiveElements.Find(o => o.ChallengeType == chal.GetType());
		if (!ec) {
			var e = UIHelper.LoadChallengeElement(chal);
			e.transform.SetParent(scrollRect.content, false);
			ec = new ElementComparisons(e, chal.GetType(), e.GetType());
		} else {
			inactiveElements.Remove(ec);
		}
		return ec;
	}

	public void OnDisable() {
		clearElements();
	}

	void clearElements() {
		// Deactivated elements move to the pool. Their GameObjects are never destroyed here.
		foreach (var ec in activeElements) {
			ec.Element.gameObject.SetActive(false);
			inactiveElements.Add(ec); //make them reusable
		}

		activeElements.Clear();
	}

	public float captureVelocity = 1500;//if less than this, force the velocity this much instead of the normal speed, this way it will never seems stuck
	public float centerDeviation = 0.01f;//a bit of a back and forth movement to make the scrolling more appealing


	/// <summary>
	/// Uses the most recently woken browser. It throws if none has woken.
	/// </summary>
	public static void RefreshChallengeBrowser() {
		instance.OnDisable();
		instance.Setup(instance.IsMultiPlayer);
	}
}
