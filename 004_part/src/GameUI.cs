/*
 * Drives the in-game UI canvas. One instance is kept in inst; Start registers its handlers on
 * Delegator.I and OnDestroy clears them. GameStateChanged reads Game.I.state and the current
 * campaign node to choose among the map, loading, race, special stage, game over and result
 * panels, and setPanel hides the previously chosen panel before showing the next. Elements added
 * through AddUIElement are parented to a canvas and tracked in toCleanUp until cleanUp destroys
 * them, while setInfo creates the info panel once and keeps it above those elements. The loading
 * coroutine also runs the first-launch language, consent and update prompts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class GameUI : MonoBehaviour {
	public float LoadingTime = 0.5f;
	public GameObject[] LevelLoadingPanels;
	public GameObject MapScreenPanel;
	public GameObject RacePanel;
	public GameObject[] FirstLevelDisabledItems;
	public GameObject RaceStartPanel;
	public Animator RaceStartAnimator;
	public GameObject SpecialStagePanel;
	public GameObject GamePausedPanel;
	public GameObject GameOverPanel;
	public GameObject GameOverResultPanel;
	public GameObject DebugButton;
	public GameObject DebugPanel;
	public Toggle DebugAnalytics;
	public GameObject FPSDisplay;
	public GameObject VideoPanel;
	public GameObject GameInfoPanelPrefab;
	public GameObject FuelWithGearsButtonObject;
	public int CurrencyCostFor10Fuel = 100;
	public Canvas WideCanvas;
	[System.NonSerialized]
	public static GameUI inst;

	public GameObject OptionsPanelPrefab;
	private Game g;
	private Delegator dlg;
	private List<GameObject> toCleanUp;
	private GameObject currentPanel;
	private GameObject infoP;
	private float enabledTime;

	public void Awake () {
		if (!inst) inst = this;
		else {
			Debug.LogError("GameUI in " + gameObject.name + " says 'KTHXBYE!'");
			// Only this component is removed, not its GameObject.
			Destroy(this);
		}
		toCleanUp = new List<GameObject>();
	}

	public void Start () {
		dlg = Delegator.I;
		dlg.OnGameStateChangedForUI = GameStateChanged;
		dlg.RefreshFuel = FuelWasRefreshed;
		dlg.AddUIElement = AddUIElement;
		dlg.OnCleanUIElements = CleanUIElements;
		dlg.OnSetInfoPanel = setInfo;
		dlg.OnGamePauseChanged = b => OnGamePauseChanged(b);
		dlg.showStartScreen = ShowStartScreen;
		g = Game.I;
		// Runs once straight away so the panels match the state already in place when the UI
		// starts.
		GameStateChanged();

        var canvas = GetComponent(typeof(Canvas)) as Canvas;
        // Both canvases render through the particle camera, so GameDataHack.inst must exist before
        // this Start.
        canvas.worldCamera = GameDataHack.inst.ParticleCamera;

        var canvas2 = WideCanvas.GetComponent(typeof(Canvas)) as Canvas;
        canvas2.worldCamera = GameDataHack.inst.ParticleCamera;


        if (DebugButton!=null) Destroy(DebugButton);
		if (DebugPanel!=null) Destroy(DebugPanel);
		// StartButtonPressed ignores presses in the first half second after this time.
		enabledTime = Time.time;
	}

	public void OnDestroy() {
		dlg.OnGameStateChangedForUI = null;
		dlg.RefreshFuel = null;
		dlg.AddUIElement = null;
		dlg.OnCleanUIElements = null;
		dlg.OnSetInfoPanel = null;
		dlg.OnShowEventPopup = null;
		dlg.OnGamePauseChanged = null;
		dlg.showStartScreen = null;
	}
	
	public void CleanUIElements() {
		GameUI hm = this;
		hm.cleanUp();
	}

	public void AddUIElement(GameObject o, Canvas TargetCanvas, bool setAsLast) {
		GameUI hm = this;
		hm.InstantiateForCleanUp(o, TargetCanvas, setAsLast);
	}
	
	private void InstantiateForCleanUp(GameObject go, Canvas TargetCanvas, bool setAsLast) {
		// A null object is ignored; otherwise it is parented without keeping its world position.
		if (go==null) return;
		go.transform.position = Vector3.zero;
		if (TargetCanvas!=null) {
			go.transform.SetParent(TargetCanvas.transform, false);
			RectTransform rt = go.GetComponent(typeof(RectTransform)) as RectTransform;
			// The canvas layout has not sized the element yet, so positioning waits one frame.
			StartCoroutine(foo(rt));
		} else go.transform.SetParent(transform, false);
		if (setAsLast) {
            go.transform.SetAsLastSibling();
            // Raises the info panel again so a newly added element never covers it.
            if (infoP) infoP.transform.SetAsLastSibling();
		}
		else go.transform.SetAsFirstSibling();
		toCleanUp.Add(go);
	}

	public IEnumerator foo(RectTransform rt) {
		// After one frame the rect has its layout size; with height 400, anchored y becomes 399.
		yield return null;
		Vector2 pos = rt.anchoredPosition;
		pos.y = rt.rect.height-1;
		rt.anchoredPosition = pos;
	}
	
	private void cleanUp() {
		for (int i=0; i<toCleanUp.Count; ++i) Destroy(toCleanUp[i]);
		// Clearing the list makes a repeated call harmless.
		toCleanUp.Clear();
	}

	private IEnumerator setPanelForLoading(float t, bool skip) {
		// The skip path shows no panel and reports loading as done after one frame.
		if (skip) {
			yield return null;
			g.LoadingDone(true);
		} else {
			// Picks the loading panel by g.loadState and falls back to the last one when out of
			// range; with 3 panels and loadState 5, panel 2 is used.
			setPanel(LevelLoadingPanels.Length>g.loadState && g.loadState>=0?LevelLoadingPanels[g.loadState]:LevelLoadingPanels[LevelLoadingPanels.Length-1]);
			// Passes the wait time t to every child of the panel that has WaitForLoading.
			if (currentPanel) currentPanel.BroadcastMessage("WaitForLoading", t, SendMessageOptions.DontRequireReceiver);
		}
		yield return null;
        // On first launch the flag is set, the session tracker starts, and language selection
        // opens, continuing to ShowIAPWarning; later launches reopen it until ConsentAge is set,
        // and only then check for updates.
        if (PlayerPrefs.GetInt("FirstTimeWarning", 0) == 0) {
            PlayerPrefs.SetInt("FirstTimeWarning", 1);
            StartCoroutine(FirstSessionRuntimeTracker());
            UIHelper.OpenLanguageSelection(ShowIAPWarning, false, true);
        }
        else if (PlayerPrefs.GetInt("ConsentAge", 0)==0) UIHelper.OpenLanguageSelection(ShowIAPWarning, false, true);
        else if (!Connection.I.IsLatestVersion) {
            // A mandatory update shows a request, and an optional one only a notification.
            if (Connection.I.IsMandatoryUpdate) {
                Connection.I.ShowUpdateRequest();
            } else {
                Connection.I.ShowUpdateNotification();
            }
        }
	}

    private void ShowIAPWarning() {
        // Accepting the popup continues through Connection.I.ContinueWithConsent.
        Delegator.I.TryGivePopup("POPUP_IAP_TOS_INFO", Translation.Translate("ID_IAP_NOTIFICATION_ANDROID"), Connection.I.ContinueWithConsent, string.Empty);
    }
	private void setPanel(GameObject p) {
		if (currentPanel) currentPanel.SetActive(false);
		// A null panel leaves currentPanel pointing at the panel just hidden.
		if (p==null) return;
		currentPanel = p;
		currentPanel.SetActive(true);
	}

	public void RaceStartAnimation(bool b) {
		if (RaceStartAnimator!=null) RaceStartAnimator.SetBool("IsShown", b);
	}
	
	public void ShowStartScreen() {
		GameUI hm = this;
		// Once StartButtonPressed has set mml, later start screens skip the loading panel.
		if (GameDataHack.inst.mml) hm.StartCoroutine(hm.setPanelForLoading(0.1f, true));
		else hm.StartCoroutine(hm.setPanelForLoading(LoadingTime, false));
		setInfo(false);
	}

	public void GameStateChanged() {
		GameUI hu = this;
		if (DebugPanel && DebugPanel.activeSelf) DebugPanel.SetActive(false);
		// The race start panel stays visible only in RACING.
		if (RaceStartPanel!=null && g.state!=GameStates.RACING) RaceStartPanel.SetActive(false);
		switch(g.state) {
			case GameStates.STARTSCREEN:
				ShowStartScreen();
				break;
			case GameStates.MAPSCREEN:
				hu.cleanUp();
				RacePanel.SetActive(false);
				SpecialStagePanel.SetActive(false);
				hu.setPanel(MapScreenPanel);
				setInfo(true);
				break;
			case GameStates.START:
				StartCoroutine(hu.setPanelForLoading(LoadingTime, false));
				setInfo(true);
				// A race node shows the race panel and its start animation; any other node, or
				// none, shows the special stage panel.
				if (DataMaster.I.CurrentCampaign.CurrentNode!=null && DataMaster.I.CurrentCampaign.CurrentNode.MapType==LevelScenes.RaceLevel) {
					RacePanel.SetActive(true);
					if (RaceStartPanel!=null) {
						RaceStartPanel.SetActive(true);
						RaceStartAnimation(true);
					}
				} else SpecialStagePanel.SetActive(true);
				break;
			case GameStates.RACING:
				if (DataMaster.I.CurrentCampaign.CurrentNode!=null && DataMaster.I.CurrentCampaign.CurrentNode.MapType==LevelScenes.RaceLevel) hu.setPanel(RacePanel);
				else hu.setPanel(SpecialStagePanel);
				setInfo(false);
				break;
			case GameStates.GAMEOVER:
				hu.setPanel(GameOverPanel);
				setInfo(false);
				break;
			case GameStates.RESULT:
				hu.setPanel(GameOverResultPanel);
				setInfo(true);
				break;
			case GameStates.GARAGE:
				hu.cleanUp();
				RacePanel.SetActive(false);
				MapScreenPanel.SetActive(false);
				// No panel is chosen here, so currentPanel stays as it was.
				break;
		}
	}

	public void StartButtonPressed() {
		// Presses in the first half second after Start are ignored.
		if (Time.time < enabledTime+0.5f) return;
		GameDataHack.inst.mml = true;
		MusicManager.I.PlayMapMenuMusic();
		g.LoadingDone(true);
		PushNotificationsHandler.I.GameStarted();
	}

	public void LoadGarage() {
		Delegator.I.TryLoadGarage();
	}

	public void LoadMainMenu() {
		TutorialManager.I.ResetSituation();
		// Clears the current level and loads level 0.
		DataMaster.I.CurrentLevel = -1;
		MusicManager.I.PlayMapMenuMusic();
		g.LoadLevel(0);
		setInfo(true);
	}

	public void Restart() {
		if (Delegator.I.TryRestartLevel()) GamePausedPanel.SetActive(false);
	}
	
	public void CloseWindow() {
		GameUI hm = this;
		hm.cleanUp();
	}

	public void OnGamePauseChanged(object b) {
		// Only shows the pause panel, and only while paused with Game.I.gogo set; hiding is left
		// to SetPause.
		if (g.paused && Game.I.gogo) GamePausedPanel.SetActive(g.paused);
	}
	
	public void SetPause(bool b) {
		g.SetPause(b);
		if (GamePausedPanel!=null) {
			// Mirrors g.paused after the call rather than b itself.
			GamePausedPanel.SetActive(g.paused);
			setInfo(false);
		}
	}

	public void CreateOptionsPanel (bool goToNotifications) {
		GameUI hm = this;
		if (OptionsPanelPrefab!=null) hm.createPanel(OptionsPanelPrefab, goToNotifications);
	}

	private void createPanel(GameObject panelToCreate, bool doSpecial) {
		GameObject tmp = Instantiate(panelToCreate, transform.position, transform.rotation);

		if (tmp!=null) {
			tmp.transform.position = Vector3.zero;
			tmp.transform.SetParent(transform, false);
			tmp.transform.SetAsLastSibling();
			// Lets the new panel run DoYourThingAfterInstantiate if it has it; for the options
			// panel this follows goToNotifications.
			if (doSpecial) tmp.SendMessage("DoYourThingAfterInstantiate", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public void BuyFuel(int amount) {
		dlg.SetFuel(amount, true);
	}

	public void FuelWasRefreshed() {
		if (currentPanel != null) currentPanel.SendMessage("Refresh", SendMessageOptions.DontRequireReceiver);
	}

	public void setInfo(bool visibility) {
		if (GameInfoPanelPrefab) {
			// The panel is made once; at creation, fuel and currency displays are pushed with
			// zero, and later calls only toggle visibility.
			if (!infoP) {
				infoP = Instantiate(GameInfoPanelPrefab, transform.position, transform.rotation);
				infoP.transform.position = Vector3.zero;
				infoP.transform.SetParent(transform, false);
				infoP.transform.SetAsLastSibling();
				dlg.SetFuel(0, true);
				dlg.UpdateCurrencyText(0);
			}
			infoP.SetActive(visibility);
		}
	}
	
	public void OpenShop(int tab) {
		Delegator.I.OpenShop(tab);
	}

	public IEnumerator FirstSessionRuntimeTracker () {
		int min = 0;
		// Runs while unscaled time leads scaled time by under five minutes, and takes the minute
		// from scaled time, so 125 seconds gives minute 2.
		while (Time.unscaledTime-Time.time < 5*60) {
			min = Mathf.FloorToInt(Time.time)/60;
			// Reports every minute through 5, even minutes through 10, then multiples of 5, and
			// stops at 60.
			if (min <= 5) {
				AnalyticsHandler.I.SendFirstSessionProgress(min /*final Minute*/);
			} else if (min <= 10) {
				if (min%2 == 0) AnalyticsHandler.I.SendFirstSessionProgress(min /*final Minute*/);
			} else {
				if (min%5 == 0) AnalyticsHandler.I.SendFirstSessionProgress(min /*final Minute*/);
				if (min >= 60) yield break;
			}
			// WaitForSeconds counts scaled time, so a slowed or paused game delays the next
			// report.
			yield return new WaitForSeconds(60);
		}
	}
}
