/*
 * Runs a timed level in which picking cubes drives a tractor between randomly chosen left and
 * right start points until enough turnips are collected or time runs out. Level data comes from
 * the campaign's LevelData or the selected challenge in AfterAwake, and AfterStart then sets the
 * time limit, star thresholds and personal best before spawning the tractor. The timer starts only
 * on the first pick, when CubesPicked sets Game.I.gogo. Update accumulates time, ends the level on
 * timeout and steers the tractor toward its current target. GameOver sends the tractor to the
 * escape point, then the end position, and records progress and rewards in campaign mode.
 */
using System;
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

public class TrackTorScene : SceneBase, ITimer {

    [Header("TrackTor visual elements")] public GameObject TrackTorPrefab;
    private GameObject tracktor;
    public Transform[] TrackTorStartPositionsLeft;
    public Transform[] TrackTorStartPositionsRight;
    public Transform EscapePoint, EndPosition;
    public Camera SceneCamera;

    [Header("TrackTor Audio")] public SoundQueueItem TrackTorIdleSound;
    public SoundQueueItem TrackTorStartSound;
    public SoundQueueItem[] TrackTorEnginesounds;
    [Header("UI Elements we are interested")] public UITimedStarBar TimedStarBar;

    [Header("TrackTor GamePlay Settings")] public bool LoadLevelData = true;
    public TrackTorLevelData Data;
    private int coinsCollected, pickedCount;
    public float MovementSpeed = 3f;
    public float TurnSpeed = 10f;
    private float duration;
    private int longestChain;
    private float moveSpeed;
    private ResultData resultData;


    [Header("Common Gameplay for Track-Tor")]
    public int TurnipsToPickForCoin = 3;
    private float maxTime;
    private bool isLeft;
    private Transform TrackTorMovementTarget;
    private bool isMoving;
    private TrackTorVisuals vis;
    private float record;



    /// <summary>
    /// In challenge mode, LevelData is overwritten as well, so the LevelData check in AfterStart
    /// picks up the challenge data instead of discarding it.
    /// </summary>
    public override void AfterAwake() {
        if (Game.I.GameMode == GAMEMODE.CAMPAIGN) {
            var data = LevelData as TrackTorLevelData;
            if (data != null) Data = data;
        }

        if (Game.I.GameMode == GAMEMODE.CHALLENGE) {
            var data = DataMaster.I.SelectedChallenge as ChalTrackTorTimed;

            if (data && data.TrackTorLevelDatam != null) {
                Data = data.TrackTorLevelDatam;
                LevelData = Data;
            } else Debug.LogError("I dun have challenge level data >.< @ " + data);
        }

        Game.I.lvl.check();
    }

    public override void AfterStart() {
        Delegator.I.OnRaceStartedListener += onStartPressed;

        // With LoadLevelData on, LevelData takes precedence over anything assigned to Data in the
        // inspector or by InitChallenge.
        if (LoadLevelData && LevelData is TrackTorLevelData) Data = LevelData as TrackTorLevelData;
        if (TrackTorPrefab == null) Debug.LogError("Dude, where is my TrackTor?");
        if (SceneCamera == null) Debug.LogError("No ScenCamera in TrackTor Scene.");

        if (Data == null) Debug.LogError("Some reason TrackTor level data is null.");
        else {
            maxTime = Data.MissionTime;

            if (Game.I.GameMode == GAMEMODE.CAMPAIGN) {
                if (Data.StarTargetTimes == null || Data.StarTargetTimes.Length != 3)
                    Debug.LogError("Something fishy going on with TrackTor level data StarTargetTimes...");

                if (TimedStarBar != null) TimedStarBar.Setup(Data.StarTargetTimes, GetElapsedTime);

                // The 1-star threshold becomes the mission time itself, so finishing within the
                // limit earns at least one star.
                Data.StarTargetTimes[0] = Data.MissionTime;
                record = Delegator.I.TryGetPersonalBest(DataMaster.I.CurrentLevel);
                // With no stored personal best, the time limit stands in, so the Min taken in
                // GameOver reports the actual duration.
                if (record <= 0) record = maxTime;
            }
        }

        InitTrakTorScene();
    }

    private void Update() {

        // Time counts only after the first pick and stops once the game has reached GameOver.
        if(Game.I.gogo && Game.I.state < GameStates.GameOver) duration += Time.deltaTime;

        // A timeout ends the level with zero stars, which selects the timeout message in GameOver.
        if (duration > maxTime && Game.I.state < GameStates.GameOver) GameOver(0);

        if (TrackTorMovementTarget) {
            var toTarget = TrackTorMovementTarget.position - tracktor.transform.position;
            // Turns the forward vector toward the target by at most TurnSpeed × deltaTime radians
            // per frame, so the tractor arcs rather than snapping.
            toTarget = Vector3.RotateTowards(tracktor.transform.forward, toTarget, TurnSpeed * Time.deltaTime, 0f);
            tracktor.transform.rotation = Quaternion.LookRotation(toTarget);


            // Movement is along the current facing, not straight at the target, at MovementSpeed
            // scaled by moveSpeed (1 to 2); it counts as arrived within 1 unit.
            if (Vector3.Distance(tracktor.transform.position, TrackTorMovementTarget.position) > 1 )
                tracktor.transform.Translate(tracktor.transform.forward * (MovementSpeed * moveSpeed * Time.deltaTime),
                    Space.World);
            else {
                // Reaching the escape point retargets to EndPosition and starts the camera crash
                // animation; arriving at EndPosition later just falls through to the stop branch.
                if (TrackTorMovementTarget == EscapePoint) {
                    TrackTorMovementTarget = EndPosition;
                    SceneCamera.transform.parent.GetComponent<Animator>().Play("TrackTorCameraCrash");
                    return;
                }

                // Mud emission is cleared once per arrival, not every frame spent at the target.
                if (isMoving) {
                    isMoving = false;
                    vis.SetMudAmount(0);
                }
            }
        }
    }

    public override int GetLineWidthChangeLength(){
        // Returns 3 whenever the last pick's stageScore reached the coin threshold; otherwise the
        // base width is used.
        if(Delegator.I.picked.stageScore >= TurnipsToPickForCoin) return 3;

        return base.GetLineWidthChangeLength();
    }

    private void InitTrakTorScene() {
        coinsCollected = 0;
        pickedCount = 0;
        longestChain = 0;
        duration = 0;
        moveSpeed = 1f;
        isMoving = false;
        // pickStartPosition flips isLeft before using it, so this random seed makes the first side
        // random.
        isLeft = UnityEngine.Random.value > 0.5f;
        TrackTorMovementTarget = pickStartPosition();

        // Re-initialising replaces any existing tractor rather than spawning a second one.
        if (tracktor != null) Destroy(tracktor);

        tracktor = Instantiate(TrackTorPrefab, TrackTorMovementTarget.position,
            TrackTorMovementTarget.rotation);
        if (tracktor != null) {
            // Points the camera's look-at at the new tractor.
            SceneCamera.GetComponent<LookatTarget>().SetTarget(tracktor.transform);
            vis = tracktor.GetComponent<TrackTorVisuals>();
            if (vis == null) Debug.LogError("No TrackTorVisuals on instantiated TrackTor");
            else vis.SetMudAmount(0);
        }
        else Debug.LogError("TrackTorScene failed to instantiate TrakTorPrefab.");
    }

    public override void InitChallenge(Challenge challenge) {
        var data = challenge as ChalTrackTorTimed;

        if (data != null && data.TrackTorLevelDatam != null) Data = data.TrackTorLevelDatam;
    }

    public override void LevelLaunched() {
    }

    private void onStartPressed() {
        MasterAudio.PlaySound(TrackTorStartSound.SoundName);
        MasterAudio.PlaySound(TrackTorIdleSound.SoundName);

        // The tutorial is deferred to a coroutine that waits one frame before asking
        // TutorialManager.
        StartCoroutine(showTrackTorTutorial());
    }

    protected override void OnDestroy() {
        Delegator.I.OnRaceStartedListener -= onStartPressed;
        // The idle sound started in onStartPressed is stopped here as the scene goes away.
        MasterAudio.StopAllOfSound(TrackTorIdleSound.SoundName);
        base.OnDestroy();
    }

    private IEnumerator showTrackTorTutorial() {
        yield return null;
        if (TutorialManager.I) {
            TutorialManager.I.TryShowTutorialSpecialEvent(TutorialEvent.TrackTorTutorial);
        }
    }

    public float GetElapsedTime() {
        // During play this returns the time remaining, so with maxTime 60 and duration 15 it gives
        // 45; after game over it returns the duration, clamped to 0–maxTime.
        if(Game.I.state < GameStates.GameOver) return maxTime - duration;

        return Mathf.Clamp(duration,0,maxTime);
    }
    public override BaseLevelData GetData() {
        return Data;
    }

    public override void AfterOnDestroy() {
    }

    public override ChallengeResultData ChallengeOverRetrieveResult() {
        // Reports the remaining time; overrunning the limit gives 0.
        return new ChallengeResultData(Mathf.Clamp(maxTime - duration, 0, maxTime));
    }

    public override void CubesPicked(int CubeTypeIndex, int SelectedCount) {

        // The first pick starts the level timer.
        if(!Game.I.gogo) Game.I.gogo = true;

        if (SelectedCount > longestChain) longestChain = SelectedCount;
        coinsCollected += Delegator.I.picked.coin;
        if (Delegator.I.picked.stageScore >= TurnipsToPickForCoin) Delegator.I.TryAddCoinCube();
        pickedCount += Delegator.I.picked.stageScore;
        Delegator.I.CounterValueChange(pickedCount, Data.TurnipAmount);
        // When the collected count reaches TurnipAmount the level ends here, and the rest of this
        // method still runs afterward.
        if (pickedCount >= Data.TurnipAmount) GameOver(countStars());
        // After GameOver the target is the escape point, which pickStartPosition keeps, so the
        // tractor continues its escape.
        TrackTorMovementTarget = pickStartPosition();
        isMoving = true;
        // Longer chains drive faster: 3 cubes gives 13/13 = 1, 9 gives about 1.46, and 16 or more
        // hit the cap of 2. This runs after GameOver too, so it replaces GameOver's speed of 2 on
        // the final pick.
        moveSpeed = Mathf.Clamp(((float)SelectedCount + 10) / 13f, 1, 2);
        vis.SetMudAmount(moveSpeed);
        vis.SetMovementAnimation(moveSpeed);

        MasterAudio.PlaySound(
            TrackTorEnginesounds[Mathf.Clamp(SelectedCount / 3 - 1, 0, TrackTorEnginesounds.Length - 1)].SoundName);
    }

    private int countStars() {

        if (Game.I.GameMode == GAMEMODE.CAMPAIGN) {

            // A duration must be strictly below a threshold. With thresholds [60, 40, 25] and a
            // duration of 30, the 25 check fails and the 40 check passes, giving 2 stars.
            if (duration < Data.StarTargetTimes[2]) return 3;
            if (duration < Data.StarTargetTimes[1]) return 2;
            if (duration < Data.StarTargetTimes[0]) return 1;
            return 0;
        }
        // Outside the campaign, finishing within the time limit is worth a single star.
        if(duration < maxTime) return 1;

        return 0;
    }

    private Transform pickStartPosition() {
        // Once the tractor is escaping or finishing, that target is kept instead of picking a new
        // start point.
        if (TrackTorMovementTarget == EndPosition) return EndPosition;
        if (TrackTorMovementTarget == EscapePoint) return EscapePoint;

        // Otherwise sides alternate on every call, and a random transform is taken from that side.
        isLeft = !isLeft;
        if (isLeft) return TrackTorStartPositionsLeft[UnityEngine.Random.Range(0, TrackTorStartPositionsLeft.Length)];
        return TrackTorStartPositionsRight[UnityEngine.Random.Range(0, TrackTorStartPositionsRight.Length)];
    }

    public override void GameOver(int starsGained = -1) {
        // Sets the tractor heading for the escape point at double speed; Update then handles the
        // camera crash and final stop.
        TrackTorMovementTarget = EscapePoint;
        moveSpeed = 2f;
        if (starsGained == 0) { MessageSystem.I.DisplayMessage(MessageSystem.I.GenericTimeOutMessage); }
        else MessageSystem.I.NewMessage(Translation.Translate("POST_RESULT_TRACKTOR_RESULT_COMPLETE"), 60, 3f);

        if (Game.I.GameMode == GAMEMODE.CAMPAIGN) {
            DataMaster.I.SetProgress(DataMaster.I.CurrentLevel, starsGained, 0);
            // Rewards are indexed by starsGained - 1, so 3 stars reads index 2.
            var reward = DataMaster.I.Difficulties.GetReward(starsGained - 1);
            var diff = DataMaster.I.GetDifficulty(DataMaster.I.CurrentLevel);
            var chainReward = 0;
            if (diff != null) { chainReward = Mathf.RoundToInt(longestChain * diff.CubePickReward); }

            levelResult = new ResultHandler.TrackTorResultData(starsGained, coinsCollected, reward, 4 - starsGained,
                0 < starsGained, Mathf.Clamp(duration, 0, maxTime), longestChain, chainReward);
            Delegator.I.CubeBlockPanelPlacement(4 - starsGained);

            RaceOverAnalytics(0, GetElapsedTime());
            // The saved time is the floor of the lower of this run and the record. For example,
            // 42.7 seconds against a record of 50 saves 42.
            Delegator.I.TrySetProgress(Game.I.loadState, starsGained, Mathf.FloorToInt(Mathf.Min(duration,record)));
        }

        resultData = new ResultData { Score = duration };
        QuestMessages.I.TrakTorDriven(pickedCount);
        // Sharing is offered only for 3 or more stars.
        if (starsGained >= 3) ShareMessages.ShareSpecialStage(DataMaster.I.CurrentLevelType,starsGained,resultData.Score);
        base.GameOver(starsGained);
    }

    public override int GetStars() {
        return countStars();
    }
}

/// <summary>
/// Timed level settings for this scene: per-star times plus the number of turnips needed to finish.
/// </summary>
[Serializable]
public class TrackTorLevelData : TimedLevelData {
    [Header("Single player star times, element 0 will be replaced with Mission Time")]
    public float[] StarTargetTimes;
    /// <summary>
    /// CubesPicked compares the running pickedCount against this to end the level.
    /// </summary>
    public int TurnipAmount = 35;
}
