using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the UI canvas. Opens the shared panels (challenge browser and screens, language choice,
/// connecting popup, failure tips) and tracks the open full-screen menus.
/// </summary>
public class UIHelper : MonoBehaviour
{
	public static UIHelper I;

	/// <summary>
	/// Gets the new IsFullScreenUI when it changes.
	/// </summary>
	public static event Action<bool> OnFullScreenUIChanged;

	/// <summary>
	/// The panels for the class that a challenge's attributes name: ChallengeElement, HowTo and
	/// PreScreen name the challenge class ("ChalBoatDistance"), HighScoreList its family
	/// ("Challenge+Boat" or "Boat"). Element is a prefab, copied for each card; the others are
	/// panels in the UI.
	/// </summary>
	[Serializable]
	public class ChallengePanels
	{
		public string ChallengeType;
		public ChallengeElement Element;
		public HowToPopup HowTo;
		public ChallengePreScreenBase PreScreen;
		public HighscorePanel RivalList;
	}

	public LanguageSelectionPopup LanguageSelectionPopup;
	public ConnectionPopup ConnectingPopup;
	public ChallengeBrowser ChallengeBrowser;
	public ChallengeResultScreen ChallengeResultScreen;
	public BuyMoreMovesDialog BuyMoreMovesDialog;
	[Tooltip("One per FailureInfo.MyType.")]
	public FailureTip[] FailureTips;
	public ChallengePanels[] Challenges;

	readonly List<FullScreenUI> fullScreenUIs = new List<FullScreenUI>();

	void Awake()
	{
		I = this;
	}

	public bool IsFullScreenUI
	{
		get { return fullScreenUIs.Exists(ui => ui && ui.IsFullScreenMask); }
	}

	public bool IsUnlocksBlocked
	{
		get { return fullScreenUIs.Exists(ui => ui && ui.IsUnlockBlock); }
	}

	public void RegisterFullScreenUI(FullScreenUI ui)
	{
		bool wasFullScreen = IsFullScreenUI;
		if (!fullScreenUIs.Contains(ui))
			fullScreenUIs.Add(ui);
		fullScreenChanged(wasFullScreen);
	}

	public void UnreigsterFullScreenUI(FullScreenUI ui)
	{
		bool wasFullScreen = IsFullScreenUI;
		fullScreenUIs.Remove(ui);
		fullScreenChanged(wasFullScreen);
	}

	void fullScreenChanged(bool wasFullScreen)
	{
		bool isFullScreen = IsFullScreenUI;
		if (isFullScreen != wasFullScreen && OnFullScreenUIChanged != null)
			OnFullScreenUIChanged(isFullScreen);
	}

	/// <summary>
	/// Back from the background the currency display is read again, since fuel fills meanwhile.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		if (!paused && GameUIInformationDisplay.I)
			GameUIInformationDisplay.I.RefreshData();
	}

	/// <summary>
	/// Puts a new UI element on this canvas, keeping its own layout values.
	/// </summary>
	public static GameObject InitializeUIElement(GameObject element)
	{
		element.transform.SetParent(I.transform, false);
		return element;
	}

	/// <summary>
	/// onClosed runs when the player has chosen; at once when there is no language popup.
	/// askConsentAge also has the player confirm the consent age.
	/// </summary>
	public static void OpenLanguageSelection(Delegator.Action onClosed, bool cancellable, bool askConsentAge)
	{
		if (I.LanguageSelectionPopup)
			I.LanguageSelectionPopup.Open(onClosed, cancellable, askConsentAge);
		else if (onClosed != null)
			onClosed();
	}

	/// <summary>
	/// Returns the call that closes the popup once connected.
	/// </summary>
	public static Delegator.Action OpenConnectingPopup(Delegator.Action onCancel)
	{
		Delegator.Action onSuccess;
		I.ConnectingPopup.Setup(onCancel, out onSuccess);
		return onSuccess;
	}

	public static void OpenChallengeBrowser(bool isMultiplayer)
	{
		I.ChallengeBrowser.Setup(isMultiplayer);
	}

	public static void OpenChallengeResultScreen(Challenge challenge)
	{
		I.ChallengeResultScreen.Setup(challenge);
	}

	public static ChallengeElement LoadChallengeElement(Challenge challenge)
	{
		return Instantiate(panelsFor<ChallengeElementAttribute>(challenge).Element);
	}

	public static HowToPopup LoadChallengeHowTo(Challenge challenge)
	{
		HowToPopup howTo = panelsFor<HowToAttribute>(challenge).HowTo;
		howTo.Setup(challenge);
		return howTo;
	}

	public static void LoadChallengePreScreen(Challenge challenge)
	{
		panelsFor<PreScreenAttribute>(challenge).PreScreen.Setup(challenge);
	}

	public static void LoadChallengeRivalList(Challenge challenge)
	{
		rivalList(challenge).Setup(challenge);
	}

	/// <summary>
	/// The fallback when a challenge result gets no answer: after seconds the selected challenge's
	/// rival list opens, unless it is open by then.
	/// </summary>
	public static void ScheduleRivalListLoad(float seconds)
	{
		I.StartCoroutine(I.loadRivalListAfter(seconds, DataMaster.I.SelectedChallenge));
	}

	IEnumerator loadRivalListAfter(float seconds, Challenge challenge)
	{
		yield return new WaitForSecondsRealtime(seconds);

		if (challenge != null && !rivalList(challenge).gameObject.activeSelf)
			LoadChallengeRivalList(challenge);
	}

	public static void ShowBuyMoreMoves()
	{
		I.BuyMoreMovesDialog.gameObject.SetActive(true);
	}

	/// <summary>
	/// Shows the tip whose class is info.MyType; onDisable gets the call that hides it.
	/// </summary>
	public static void SetFailureTip(FailureInfo info, ref Delegator.Action onDisable)
	{
		FailureTip tip = I.FailureTips == null ? null : Array.Find(I.FailureTips, t => t && t.GetType() == info.MyType);
		if (tip)
			tip.SetTip(info, ref onDisable);
	}

	static HighscorePanel rivalList(Challenge challenge)
	{
		return panelsFor<HighScoreListAttribute>(challenge).RivalList;
	}

	/// <summary>
	/// The entry for the class that the challenge's attribute names, or for its own class when it
	/// has no such attribute.
	/// </summary>
	static ChallengePanels panelsFor<T>(Challenge challenge) where T : NamedTypeAttribute
	{
		var attribute = (T)Attribute.GetCustomAttribute(challenge.GetType(), typeof(T), true);
		Type type = attribute != null ? attribute.Type : challenge.GetType();
		ChallengePanels panels = I.Challenges == null ? null : Array.Find(I.Challenges, p => p.ChallengeType == type.Name || p.ChallengeType == type.FullName);
		if (panels == null)
			throw new ArgumentException("No challenge panels for " + type);
		return panels;
	}
}
