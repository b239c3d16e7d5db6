/*
 * Runs a puzzle scene's lifecycle around shared singletons, and adds a timed variant and the
 * serializable level data both read. Awake registers the scene with Delegator.I, resets the static
 * level result, subscribes to selection, orb-audio and cube-pick events and loads LevelData before
 * calling AfterAwake. Start builds the UI, registers basic cubes, sets up the spawner and calls
 * AfterStart before enabling cube logic. Each pick flows through cubesPicked to static listeners,
 * quests, subclass hooks and sounds, and then the pick is cleared. OnDestroy shows a solo result
 * panel or submits a challenge result, then unsubscribes everything; SceneTimedBase adds a
 * countdown whose expiry calls GameOver.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Unity adds the queue when the component is attached in the editor; Awake still falls back to
/// AddComponent if GetComponent returns null.
/// </summary>
[RequireComponent(typeof(SoundPriorityQueue))]
public abstract class SceneBase : MonoBehaviour {
    /// <summary>
    /// Static, so listeners need no scene reference; cubesPicked raises it with the type index and
    /// count before the subclass handles the pick.
    /// </summary>
    public static Delegator.Action<int, int> onCubesPicked;
    /// <summary>
    /// Raised by the GetLevelResult setter before the new value is stored, so a listener gets the
    /// incoming result while levelResult still holds the old one.
    /// </summary>
    public static Delegator.Action<ResultHandler.PostResultData> onBeforeResultSet;

    [NonSerialized]
    public SoundPriorityQueue SoundQueue;

    [Header("Sound variables")]
    public int MaxOrbVariations = 16;
    public int OrbVariationOffset = -2;

    [Header("Sounds")]
    [MasterCustomEvent] public string start_event;

    [Header("Grid Size 3x3...7x7")]
    [SerializeField]
    private Vector2 gridSize = new Vector2(7, 5);

    [Header("UI element prefabs related to this scene")]
    public GameObject UI_SceneLoadingScreenPanelPrefab = null;
    public GameObject UI_SceneOverResultScreenPanelPrefab = null;
    public GameObject[] UI_HeightMatchingElementPrefabs = null;
    public GameObject[] UI_WidthMatchingElementPrefabs = null;
    //where to instantiate UI_Width elements
    public Canvas UI_WidthMatchingCanvasInScene = null;

    public GameObject UI_ResultPanel { get; set; }

    [Header("Basic cube prefabs and their appearance weights")]
    public CubeData[] BasicCubes;

    //When races are over and we can see if we need to save something, call Result Handler:
    //The ResultHandler prefab in the scene needs this value from us:
    protected static ResultHandler.PostResultData levelResult;

    /// <summary>
    /// Collects every pick length under the key "cubes" for the whole life of the scene;
    /// RaceOverAnalytics reports its average and count.
    /// </summary>
    protected MyAvg avg = new MyAvg();

    protected object raceStats;

    public List<GameObject> UI_HeightMatchingElements { get; set; }
    public List<GameObject> UI_WidthMatchingElements { get; set; }
    public BaseLevelData LevelData { get; set; }

    public virtual BaseLevelData GetLevelData(){
        return LevelData;
    }

    public float GameOverWaitTime = 2f;
    public float ResultSendTimeout = 10f;

    public Vector2 GetGridSize {
        get {
            // Clamps each axis on its own: a stored (9, 2) reads as (7, 3).
            return new Vector2(Mathf.Clamp(gridSize.x, 3, 7), Mathf.Clamp(gridSize.y, 3, 7));
        }
    }

    public static ResultHandler.PostResultData GetLevelResult {
        get {
            return levelResult;
        }
        set {
            // A static delegate with no subscribers is null, so it is checked before invoking.
            if (onBeforeResultSet != null)
                onBeforeResultSet(value);
            levelResult = value;
        }
    }

    public bool IsAllowedToPickOrbs { get; set; }

    int spawnedCoinsCount;
    /// <summary>
    /// The setter adds the assigned value instead of replacing it, and only while
    /// IsAllowedToPickOrbs is true: assigning 3 twice gives 6. Start resets the backing field
    /// directly to 0.
    /// </summary>
    public int SpawnedCoinsCount {
        get {
            return spawnedCoinsCount; 
        }

        set {
            if (IsAllowedToPickOrbs)
                spawnedCoinsCount += value;
        }
    }
        
    /// <summary>
    /// Case-insensitive substring match on object names, searching height-matching elements before
    /// width-matching ones; returns null if neither matches. Both lists are created in Awake, so it
    /// needs Awake to have run.
    /// </summary>
    public GameObject FindUIObjectThatContains(string val) {
        GameObject ui_object = UI_HeightMatchingElements.Find(o=>o.name.ToLower().Contains(val.ToLower()));
        // Unity's bool conversion also treats a destroyed GameObject as missing, so the width list
        // is searched in that case too.
        if (!ui_object) {
            ui_object = UI_WidthMatchingElements.Find(o => o.name.ToLower().Contains(val.ToLower()));
        }
        return ui_object;
    }

    [Header("Challenge Ghost Requests, will get the last one of the range")]
    public int[] GetGhostsByPositionRange = new int[] { 1, 2, 3, 4 };

    #region MonoBehaviourThings
    /// <summary>
    /// Sets CurrentScene and creates the UI lists before loading level data and announcing
    /// GameLoad, and calls AfterAwake last, so subclass code runs with LevelData, the lists and the
    /// subscriptions already in place.
    /// </summary>
    void Awake() {
        SoundQueue = GetComponent<SoundPriorityQueue>();
        if (SoundQueue == null){
            SoundQueue = gameObject.AddComponent<SoundPriorityQueue>();
        }

        IsAllowedToPickOrbs = true;
        Delegator.I.CurrentScene = this;
        // Assigning through the property, not the field, fires onBeforeResultSet with the fresh
        // empty result on every scene load.
        GetLevelResult = new ResultHandler.PostResultData();
        UI_HeightMatchingElements = new List<GameObject>();
        UI_WidthMatchingElements = new List<GameObject>();
        // Each subscription here has a matching removal in OnDestroy; keep them paired when adding
        // events.
        Delegator.I.OnSelectionChanged += SelectionChanged;
        Delegator.I.OnPlayOrbSelect += PlayOrbAudio;
        Delegator.I.OnCubesPicked += cubesPicked;

        LevelData = Delegator.I.TryLoadLevelData();
        Game.I.state = GameStates.GameLoad;
        Delegator.I.GameStateChanged();
        AfterAwake();
    }

    /// <summary>
    /// Instantiates the result prefab, stores it in UI_ResultPanel and hands the current
    /// levelResult to its ResultHandler if it has one; the panel is returned even without a
    /// handler.
    /// </summary>
    private GameObject createEndResultPanel() {
        UI_ResultPanel = Instantiate(UI_SceneOverResultScreenPanelPrefab) as GameObject;
        ResultHandler rh = UI_ResultPanel.GetComponent<ResultHandler>();
        if (rh) {
            rh.SetResults(levelResult);

            //ANALYTICS - PLAYER DID NOT FINISH RACE
            if (!levelResult.RaceComplete || !AdditionalObjectives.IsCompleted) {
                TutorialManager.I.ResetSituation();
                string Campaign_LevelAndScene = "LevelEnd:" + DataMaster.I.CurrentCampaign.Name + ":";
                string CampaignIndex = ":" + AnalyticsHandler.I.getCurrentLevel();
            }
        }

        return UI_ResultPanel;
    }
    
    public virtual void ChallengeCheat(int pos) {

    }

    /// <summary>
    /// Result handling runs only while the app is running and the game state has reached GameEnd,
    /// so a scene torn down earlier skips it. Solo mode shows the result panel; challenge mode
    /// submits the subclass's result asynchronously.
    /// </summary>
    protected virtual void OnDestroy() {
        Delegator.I.TryCleanUIElements();

        if (DataMaster.AppRunning && Game.I.state >= GameStates.GameEnd) {
            if (Game.I.GameMode == GAMEMODE.SOLO) {
                if (UI_SceneOverResultScreenPanelPrefab != null) {
                    UI_ResultPanel = createEndResultPanel();
                    Delegator.I.TryAddUIElement(UI_ResultPanel, null);
                    // The loading panel exists only if one was created in solo mode, so it may be
                    // null here.
                    if (glp != null)
                        glp.gameObject.SetActive(false);
                }
            }
            else if (Game.I.GameMode == GAMEMODE.CHALLENGE) {
                // The result comes from the subclass hook (SceneExample returns null); the
                // callback saves the player and then loads the rival list or logs the failure.
                DataMaster.I.TrySetChallengeResult(DataMaster.I.SelectedChallenge, ChallengeOverRetrieveResult(), challenge => {
                    DataMaster.I.SavePlayer(false);

                    if(challenge != null)
                        UIHelper.LoadChallengeRivalList(challenge);
                    else
                        Debug.LogError("Failed to save challenge result");
                });

                // Scheduled right after the submit call, independent of whether its callback has
                // run, using ResultSendTimeout as the delay.
                UIHelper.ScheduleRivalListLoad(ResultSendTimeout);
            }
        }

        // Cleared only while it still points at this scene, so a scene that has already registered
        // itself keeps its reference.
        if (Delegator.I.CurrentScene == this)
            Delegator.I.CurrentScene = null;
        Delegator.I.OnSelectionChanged -= SelectionChanged;
        Delegator.I.OnPlayOrbSelect -= PlayOrbAudio;
        Delegator.I.OnCubesPicked -= cubesPicked;
        Delegator.I.TryLoadCubeLogic(false);

        // These two handlers were subscribed in Start, not Awake, so they are removed separately
        // here.
        Delegator.I.OnPreScreenStart -= StartSoundEvent;
        Delegator.I.OnLevelFinished -= raceFinishedEvent;

        AfterOnDestroy();
    }

    /// <summary>
    /// Set only when a loading screen is instantiated in solo mode; read by tryAddResultText and
    /// hidden when the result panel appears.
    /// </summary>
    GameUILoadingPanel glp;

	/// <summary>
	/// Order: UI, basic cubes, spawner, subclass AfterStart, then cube logic is enabled, and only
	/// then is a challenge initialised. The coin counter is reset through its field, so the
	/// IsAllowedToPickOrbs gate in the setter does not apply.
	/// </summary>
	void Start() {
		Delegator.I.OnPreScreenStart += StartSoundEvent;
		Delegator.I.OnLevelFinished += raceFinishedEvent;

        addUIElementsOnCanvas();
        
        addCubes();

        SetupLevelSpawner();

        AfterStart();

        Delegator.I.TryLoadCubeLogic(true);

        if (Game.I.GameMode == GAMEMODE.CHALLENGE) {
            InitChallenge(DataMaster.I.SelectedChallenge);
        }

        spawnedCoinsCount = 0;
    }

    void LateUpdate(){
        // Runs once per frame after every Update, so sounds queued through AddOrbSoundToQueue
        // during the frame are handled in one place by the queue's priority; the returned bool is
        // not used.
        if (SoundQueue.PlayHighestPriority()) {
        }
    }
    #endregion

    protected virtual void SetupLevelSpawner() {
        // Only solo mode uses the spawner, and only when a LevelSpawner instance exists.
        if (LevelSpawner.I && Game.I.GameMode == GAMEMODE.SOLO)
        LevelSpawner.I.Setup(0);
    }

    public virtual void StartSoundEvent() {
    }

    void raceFinishedEvent() { 
    	
	}

    public virtual void DoSceneLaunch() {

    }

    public virtual void GameOver(int starsGained = -1) {
        // The base ignores starsGained and just hands GameOverWaitTime to Game.I.
        Game.I.GameOver(GameOverWaitTime);
    }

    public virtual void SelectionChanged(int CubeTypeIndex, int SelectedCount){

    }

	public virtual void DebugSetDistance(int distance){

	}

	public virtual float GetTotalUsedTrickPotency() {
		return 0; //Basic level doesn't have Trick Potency
	}

	public virtual void TutorialPotatoUsage() {

	}

	/// <summary>
	/// Fixed order: static listeners, pick average, per-colour quest reports, subclass CubesPicked,
	/// optional row sound, afterCubesPicked, then ClearPicked and TryCreateMoreCubes. The colour
	/// counts are read before ClearPicked; with counts {0,3,0,2}, colours 1 and 3 are reported.
	/// </summary>
	public void cubesPicked(int CubeTypeIndex, int SelectedCount) {
        if (onCubesPicked != null)
            onCubesPicked(CubeTypeIndex, SelectedCount);
        avg.Add("cubes", SelectedCount);
        for (int i = 0; i < Delegator.I.picked.orbsColorCounts.Length; i++){
            if (Delegator.I.picked.orbsColorCounts[i] > 0) {
                QuestMessages.I.OrbsPicked(i, Delegator.I.picked.orbsColorCounts[i]);
            }
        }
        CubesPicked(CubeTypeIndex, SelectedCount);
        // By default the row-change sound is skipped while any message is queued.
        if (RowChangeSoundConditions()) {
            MasterAudio.PlaySound("orb_move_rows_01");
        }

        // SceneTimedBase overrides this hook to count picks of one cube type.
        afterCubesPicked(CubeTypeIndex, SelectedCount); // Helper function to prevent sounds from desyncing, not necessary
        Delegator.I.ClearPicked();
        Delegator.I.TryCreateMoreCubes();
    }

    public virtual void afterCubesPicked(int CubeTypeIndex, int SelectedCount) { }
    /// <summary>
    /// Decide if the Row Change Sound Effect should play
    /// If Messages are queued, the effect will be invalid
    /// A level that's started could override and ignore Inventory-Messages
    /// </summary>
    /// <returns></returns>
    public virtual bool RowChangeSoundConditions() {
        return !MessageSystem.I.IsMessagesQueued();
    }

    public virtual void PlayOrbAudio(int CubeTypeIndex, int SelectedCount) {
        // The clamped count becomes a two-digit variation name: 5 gives "orb_select_05", and a
        // negative count gives "orb_select_00".
        SelectedCount = Mathf.Clamp(SelectedCount, 0, MaxOrbVariations);
        MasterAudio.PlaySound("Orb_Select", 1f, null, 0f, "orb_select_" + SelectedCount.ToString("D2"), false, true);
    }

    public virtual void PlayOrbDeniedAudio() {
        MasterAudio.PlaySound("orb_denied");
    }

    public virtual void AddOrbSoundToQueue(SoundQueueItem s) {
        SoundQueue.Add(s);
    }

    public virtual int GetLineWidthChangeLength() {
        // Uses the raw, unclamped gridSize floored after multiplying: (7, 5) gives 35 and (7.5, 5)
        // gives 37.
        return Mathf.FloorToInt(gridSize.x * gridSize.y);
    }

    public virtual float GetMissionTime() {
        return 0;
    }

    public virtual string GetMissionTimeString(){
        return string.Empty;
    }

    public virtual int GetStars() {
        return 0;
    }
    public int GetResultPosition() {
        // Returns 0 while no result object exists.
        return levelResult != null ? levelResult.Position : 0;
    }

    void addUIElementsOnCanvas() {
        int i = 0;

        // Width-matching elements need both the prefab array and a target canvas; height-matching
        // ones are added without a canvas. Empty prefab slots are skipped in both loops.
        if (UI_WidthMatchingElementPrefabs != null && UI_WidthMatchingCanvasInScene != null) {
            for (i = 0; i < UI_WidthMatchingElementPrefabs.Length; i++) {
                if (UI_WidthMatchingElementPrefabs[i]) {
                    GameObject a = Instantiate(UI_WidthMatchingElementPrefabs[i]);
                    UI_WidthMatchingElements.Add(a);
                    Delegator.I.TryAddUIElement(a, UI_WidthMatchingCanvasInScene);
                }
            }
        }

        if (UI_HeightMatchingElementPrefabs != null) {
            for (i = 0; i < UI_HeightMatchingElementPrefabs.Length; i++) {
                if (UI_HeightMatchingElementPrefabs[i]) {
                    GameObject a = Instantiate(UI_HeightMatchingElementPrefabs[i]);
                    UI_HeightMatchingElements.Add(a);
                    Delegator.I.TryAddUIElement(a);
                }
            }
        }

        //overwrite loading screen if one was added
        if (UI_SceneLoadingScreenPanelPrefab != null && Game.I.GameMode == GAMEMODE.SOLO) {
            GameObject a = Instantiate(UI_SceneLoadingScreenPanelPrefab) as GameObject;
            if (a != null) {
                glp = a.GetComponent<GameUILoadingPanel>();
                Delegator.I.TryAddUIElement(a, null, true);
            }
        }
    }

    /// <summary>
    /// Negative weights are raised to 0 and each TagName is copied from its prefab's tag. If the
    /// array is null or any entry lacks a prefab, the flag is set and null is registered in place
    /// of the array, so one bad entry drops all basic cubes.
    /// </summary>
    void addCubes() {
        bool allOK = false;
        if (BasicCubes != null) {
            for (int i = 0; i < BasicCubes.Length; i++) {
                if (BasicCubes[i].BasicCubePrefab == null) {
                    Debug.LogError("BasicCube number " + i + " has no prefab!");
                    allOK = true;
                }
                else {
                    if (BasicCubes[i].Weight < 0) {
                        BasicCubes[i].Weight = 0;
                    }

                    BasicCubes[i].TagName = BasicCubes[i].BasicCubePrefab.tag;
                }
            }
        }
        else {
            allOK = true;
        }

        if (!allOK) {
            Delegator.I.TryAddBasicCubes(BasicCubes);
        }
        else {
            Delegator.I.TryAddBasicCubes(null);
        }
    }

    /// <summary>
    /// Returns early when the current level is negative. Event names join "LevelEnd:", the campaign
    /// name, a metric and ":" plus the level from getCurrentLevel; campaign "A" and level 4 give
    /// "LevelEnd:A:CoinsCollected:4".
    /// </summary>
    public virtual void RaceOverAnalytics(float f, float DistTraveled = 0) {
        if (DataMaster.I.CurrentLevel < 0)
            return;
        
        tryAddResultText();

        string Campaign_LevelAndScene = "LevelEnd:" + DataMaster.I.CurrentCampaign.Name + ":";
        string CampaignIndex = ":" + AnalyticsHandler.I.getCurrentLevel();
        int CarPerf = DataMaster.I.GetCarPerformance();

        AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "CarPerformance" + CampaignIndex, CarPerf);
        AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "CoinsCollected" + CampaignIndex, levelResult.CoinsCollected);
        AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "GearsCollected" + CampaignIndex, levelResult.GearsEarned);
        AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "DistanceTraveled" + CampaignIndex, DistTraveled); //PLAYER DISTANCE TRAVELLED IN THE RACE OR WORKAREA ON THIS LEVEL
        AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + DataMaster.I.CurrentPlayer.SelectedCarID + CampaignIndex, 1);
        AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "PlayTime" + CampaignIndex, MyAnalytics.LevelAnalytics.I.TryGetPlayTime()); //PLAY TIME FOR THIS RACE
        //here we also send the reason of success
        if (levelResult.Position == 1) { AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "Position:1stPlace" + CampaignIndex, CarPerf); }
        else if(levelResult.Position == 2) { AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "Position:2ndPlace" + CampaignIndex, CarPerf); }
        else if (levelResult.Position == 3) { AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "Position:3rdPlace" + CampaignIndex, CarPerf); }
        else{ AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "Position:4thOrWorst" + CampaignIndex, CarPerf); }
        // FirstStars holds bit flags, 1, 2 and 4 for the first, second and third star, and each
        // bit is added only when it is still clear. Example: FirstStars 1 and MedalEarner 3 skip
        // the first block, add 2 then 4 for a total of 7, and leave obtained at 2.
        PlayerData.LevelUnlock stars = DataMaster.I.CurrentPlayer.UnlockedLevels.Find(o => o.LevelNumber == DataMaster.I.CurrentLevel && o.CampaignID == DataMaster.I.CurrentCampaign.ID);
        // Set only when the first star is newly earned in this run; it adds the "NextLevel" events
        // for the second and third stars.
        bool hasNext = false;

        int obtained = 0;
        if (stars != null && levelResult.MedalEarner >= 1 && (stars.FirstStars & 1) != 1) {
            AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes(Campaign_LevelAndScene + "1stStarUnlocked:","Performance",CarPerf,AnalyticsHandler.I.getCurrentLevel());
            hasNext = true;
            stars.FirstStars++;
            if (DataMaster.I.CurrentLevel == 9) {
                AnalyticsHandler.I.TutorialCompleted();
            }
            else if (DataMaster.I.CurrentLevel == 20) {
                AnalyticsHandler.I.ProgressToLevel20();
            }
            FacebookHelper.I.TryPostScores(DataMaster.I.CurrentLevel);
            obtained++;
        }
        if (stars != null && levelResult.MedalEarner >= 2 && (stars.FirstStars & 2) != 2) {
            AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes(Campaign_LevelAndScene + "2ndStarUnlocked:", "Performance", CarPerf, AnalyticsHandler.I.getCurrentLevel());
            if (hasNext && levelResult.MedalEarner == 2) {
               AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes(Campaign_LevelAndScene + "2ndStarUnlockedNextLevel:", "Performance", CarPerf, AnalyticsHandler.I.getCurrentLevel());
            }
            stars.FirstStars += 2;
            obtained++;
        }
        if(stars != null && levelResult.MedalEarner == 3 && (stars.FirstStars & 4) != 4) {
            AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes(Campaign_LevelAndScene + "3rdStarUnlocked:", "Performance", CarPerf, AnalyticsHandler.I.getCurrentLevel());
            if (hasNext) {
                AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes(Campaign_LevelAndScene + "3rdStarUnlockedNextLevel:", "Performance", CarPerf, AnalyticsHandler.I.getCurrentLevel());
            }
            stars.FirstStars += 4;
            obtained++;
        }

        // Requires all three stars to be newly earned in this same run, a network connection and
        // level 16 or higher.
        if(obtained == 3 && IAPManager.I.hasNetwork && DataMaster.I.CurrentLevel >= 16) {
            AnalyticsHandler.I.CanShowRequest();
        }

        QuestMessages.I.CompletedLevel(DataMaster.I.CurrentLevel, levelResult.MedalEarner);

        // Average and count cover every pick made since the scene was created.
        AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "AveragePickLength" + CampaignIndex, avg.GetAvg("cubes"));
        AnalyticsHandler.I.TrySendToGameAnalytics(Campaign_LevelAndScene + "PickCountOnLevel" + CampaignIndex, avg.GetCount("cubes"));
    }

    private int GetFirstTimeStars() {
        PlayerData.LevelUnlock stars = DataMaster.I.CurrentPlayer.UnlockedLevels.Find(o => o.LevelNumber == DataMaster.I.CurrentLevel && o.CampaignID == DataMaster.I.CurrentCampaign.ID);
        // Adds 2 to the power MedalEarner minus 1: FirstStars 1 with MedalEarner 2 passes 1 < 3
        // and becomes 3. The stored record is changed, not just the return value.
        if (levelResult.MedalEarner > 0 && stars.FirstStars <= 7 && stars.FirstStars < (levelResult.MedalEarner + 1)) {
            stars.FirstStars += (int)Mathf.Pow(2f, ((float)levelResult.MedalEarner - 1f));
        }
        return stars.FirstStars;
    }

    void tryAddResultText() {
        // Reads the text keys from the result prefab's ResultHandler, not an instance: 3 medals
        // use Perfect, 1 or 2 use Success, and anything else uses Failure.
        if (glp != null && UI_SceneOverResultScreenPanelPrefab != null && glp.SceneResultText != null) {
            ResultHandler r = UI_SceneOverResultScreenPanelPrefab.GetComponent<ResultHandler>();
            if (r != null) {
                if (levelResult.MedalEarner == 3)
                    glp.SceneResultText.text = Translation.Translate(r.Perfect);
                else if (levelResult.MedalEarner > 0)
                    glp.SceneResultText.text = Translation.Translate(r.Success);
                else
                    glp.SceneResultText.text = Translation.Translate(r.Failure);
            }
        }
    }

    /// <summary>
    /// Subclass hooks called at fixed points: AfterAwake and AfterStart at the end of the Unity
    /// callbacks, AfterOnDestroy last in OnDestroy, CubesPicked during each pick, and
    /// ChallengeOverRetrieveResult in challenge mode on destroy.
    /// </summary>
    public abstract void InitChallenge(Challenge challenge);
    public abstract void AfterAwake();
    public abstract void AfterOnDestroy();
    public abstract ChallengeResultData ChallengeOverRetrieveResult();
    public abstract void AfterStart();
    public abstract void CubesPicked(int CubeTypeIndex, int SelectedCount);
    public abstract void LevelLaunched();
    public abstract BaseLevelData GetData();
}

/// <summary>
/// Example for the derived class that is actually used
/// </summary>
public class SceneExample : SceneBase {
    /// <summary>
    /// Every override is empty, GetData returns LevelData, and the challenge result is null.
    /// </summary>
    public override void AfterAwake() {
    }

    public override void AfterStart() {
    }

    public override void AfterOnDestroy() {
    }

    public override void CubesPicked(int CubeTypeIndex, int SelectedCount) {
    }

    public override void LevelLaunched() {
    }

    public override void InitChallenge(Challenge challenge) {
    }

    public override BaseLevelData GetData() {
        return LevelData;
    }

    public override ChallengeResultData ChallengeOverRetrieveResult() {
        return null;
    }
}

/// <summary>
/// Adds a mission countdown to SceneBase: LevelLaunched starts the clock, GetMissionTimeString both
/// formats the remaining time and ends the game on expiry, and the other methods count one cube
/// type and post distance milestones.
/// </summary>
public abstract class SceneTimedBase : SceneBase {
    [SoundGroup] public string TimeOutSound = "event_finish_race_01";
    public float TimeOutSoundDelay = 0.05f;

    [Header("Time remaining warning")]
    public bool UseTimeWarning = true;
    public float TimeLeftWarning = 20;

    [Header("Message traveled distance every X")]
    public bool UseMessageDistanceInterval = true;
    public float MsgDistInterval = 100;

    [Header("-1 = Don't count any cubes")]
    public int CountedCubesIndex = -1;

    /// <summary>
    /// 0 means the clock has not started; LevelLaunched sets it only while it is still 0.
    /// </summary>
    private float startTime = 0;

    private int seconds = 0;

    private bool timedOut = false;

    public TimedLevelData tData { get; set; }

    private float curDistance = 0;
    private float distOff = 0;

    protected int CubesCounted = 0;
    protected float RewardPerPickedCube = 10;

    /// <summary>
    /// The warning coroutine starts only when LevelData is a TimedLevelData. In solo mode the
    /// per-cube reward comes from the campaign difficulty, and values of zero or less fall back to
    /// 10.
    /// </summary>
    public override void LevelLaunched() {
        if (startTime == 0) {
            startTime = Time.time;
        }
        if (LevelData is TimedLevelData) {
            tData = LevelData as TimedLevelData;
            if (UseTimeWarning)
                StartCoroutine(TimeRemainingWarningCheck());
        }

        CubesCounted = 0;
        if(Game.I.GameMode == GAMEMODE.SOLO) {
            RewardPerPickedCube = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).CubePickReward;
            if (RewardPerPickedCube <= 0)
                RewardPerPickedCube = 10;
        }


        AfterLevelLaunched();
    }

    public override void afterCubesPicked(int CubeTypeIndex, int SelectedCount) {
        // Counting is off at -1, and only picks of the configured type are added.
        if (CountedCubesIndex > -1 && CubeTypeIndex == CountedCubesIndex) {
            CubesCounted += SelectedCount;
        }
    }

    public string GetTimeString() {
        // Elapsed time as minutes and two-digit seconds: 75.4 s gives "1:15".
        return string.Format("{0:0}:{1:00}", Mathf.FloorToInt(Time.time - startTime) / 60, Mathf.FloorToInt(Time.time - startTime) % 60);
    }

    public override float GetMissionTime() {
        // Returns 0 before the level has launched.
        if (startTime == 0)
            return startTime;

        return Time.time - startTime;
    }

    public override void GameOver(int starsGained = -1) {
        base.GameOver(starsGained);
        // Base GameOver first, then analytics with CubesCounted as the first argument.
        RaceOverAnalytics(CubesCounted);
    }

    public override string GetMissionTimeString() {
        // Needs LevelData to be a TimedLevelData. Before the start it shows the full mission time
        // (60 gives "1:00"); after starting at 10 s, at 35.2 s it shows floor(34.8) as "0:34".
        seconds = Mathf.FloorToInt((float)(LevelData as TimedLevelData).MissionTime);
        if (startTime != 0) {
            seconds = Mathf.FloorToInt(startTime + (LevelData as TimedLevelData).MissionTime - Time.time);
            // Once time runs out, GameOver and the time-out message are triggered from this string
            // getter. Only the first call after the deadline triggers them.
            if (Time.time > startTime + (LevelData as TimedLevelData).MissionTime) {
                if (!timedOut) {
                    timedOut = true;
                    GameOver();
                    ShowTimedOutMessage();
                }
                return "0:00";
            }
            return string.Format("{0:0}:{1:00}", seconds / 60, Mathf.FloorToInt(startTime + (LevelData as TimedLevelData).MissionTime - Time.time) % 60);
        }
        else {
            return string.Format("{0:0}:{1:00}", seconds / 60, Mathf.FloorToInt((float)(LevelData as TimedLevelData).MissionTime) % 60);
        }

    }

    public virtual void ShowTimedOutMessage() {
        if (MessageSystem.I != null) {
            MessageSystem.I.DisplayMessage(MessageSystem.I.GenericTimeOutMessage, TimeOutSound, TimeOutSoundDelay);
        }
    }

    public void SetStartDistance(float posz) {
        // The first milestone is one interval past the start; with start 20 and interval 100 the
        // message comes when posz passes 120.
        curDistance = posz + MsgDistInterval;
        distOff = posz;
    }

    public void DistanceMessageIndicator(float posz) {
        if (UseMessageDistanceInterval) {
            if (curDistance < posz) {
                // Shows distance relative to the start, so the example above prints "100m" and
                // moves the next threshold to 220. A single call posts at most one message, even
                // if several thresholds were passed.
                MessageSystem.I.NewMessage((curDistance - distOff).ToString("0") + "m", 1, 0.5f);
                curDistance += MsgDistInterval;
            }
        }
    }

    IEnumerator TimeRemainingWarningCheck() {
        // Polls every 0.1 s until the game ends or the mission time is used up, and warns once;
        // MissionTime 60 with a 20 s warning fires after 40 s.
        while (Game.I.state < GameStates.GameEnd && GetMissionTime() < tData.MissionTime) {
            if (GetMissionTime() > tData.MissionTime - TimeLeftWarning) {
                MessageSystem.I.TimeRemainingWarning(TimeLeftWarning);
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public abstract void AfterLevelLaunched();
}

/// <summary>
/// Theese helper classes for levels, Especially LevelSpawner are needed
/// So that PrefabBuilder knows 
/// </summary>
#region LevelHelperClasses
//This is stored in JSON
[System.Serializable]
public class BaseLevelData {
    //These are the automatically loaded game objects called BlockPreFabs
    //BlockObjects are referenced with Strings
    public List<string> BlockList;

    [NonSerialized]
    public List<GameObject> BlockObjects;

    public Vector2 GridSize = new Vector2(7, 5);
	/// <summary>
	/// Returns the runtime type, so a derived data class reports itself.
	/// </summary>
	public System.Type MyType() {
		return this.GetType();
	}

    /// <summary>
    /// Reuses or creates BlockObjects and fills a w*h array in BlockList order, resolving each name
    /// with CubeIndexer; on a 7x5 grid with 30 names the last 5 slots stay null.
    /// </summary>
    public List<GameObject> LoadReferences() {
        int i = 0;
        int w = Mathf.FloorToInt(GridSize.x);
        int h = Mathf.FloorToInt(GridSize.y);

        if (BlockObjects != null)
            BlockObjects.Clear();
        else {
            BlockObjects = new List<GameObject>();
        }

        GameObject[] pair = new GameObject[w * h];
        foreach (string s in BlockList) {
            GameObject pref = CubeIndexer.Get.FindPair(s);
            pair[i] = pref;
            i++;
        }

        BlockObjects.AddRange(pair);
        return BlockObjects;
    }
}

[System.Serializable]
public class TimedLevelData : BaseLevelData {
	[Header("Time Related Variables")]
	public int MissionTime = 60;

	[Header("Medal Milestones, if needed")]  //Height at which you earn X medals, 35 =  35m, 115 = 1m:15s, 72000=1h:20min
	public int[] MedalHeights = new int[] {
		20, 150, 350
	};
}
#endregion
