/*
 * Runs a race level in which each cube pick moves the player's car and the rival cars, shifts
 * gears, and may spawn bonus, coin, overtake or hazard cubes. AfterStart loads difficulty values
 * into the race data and places the rivals. SelectionChanged previews a pending pick and stores
 * gearChange. CubesPicked then uses gearChange to apply gear, meter and distance changes, and
 * calls doMovements to advance the rivals and roll for blocks and hazards. Rival state lives in
 * parallel lists indexed by rival, where x is the distance ahead of the player. When an end
 * condition is met, finishLineSpawn either waits for BuyMoreMoves or places the finish objects,
 * calls GameOver and stops the car, which Update then brakes to a halt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class RaceScene : SceneBase
{
    public const float GearShiftDefaultEngineRunPitch = 2f;

    public float DelayTillStartIdle = 0.3f;
    [Header("Gear sounds")]
    public int MaxGears = 4;
    [Header("The script will select the file by gear :-|")]
    [DarkTonic.MasterAudio.SoundGroup] public string EngineSoundName = "engine_run_";
    public float EngineFadeOut = 1.5f;
    public AnimationCurve OrbPickCountEnginePitchCurve;

    public SoundOrbPickCount OrbPickCountSounds;

    public SoundQueueItem GearDownSound;
    public SoundQueueItem GearUpSound;
    public SoundQueueItem RivalOvertakeSound;
    public SoundQueueItem ShiftupPreviewSound;
    public SoundQueueItem RoadBlockedSound;
    public DunsCar.Gears RaceGearSounds;

    [DarkTonic.MasterAudio.SoundGroup] public string Ignition;
    [DarkTonic.MasterAudio.SoundGroup] public string Idle;
    
    [Header("Common variables for all race scenes")]
    public float RaceOverTimer = 3f;
    /// <summary>
    /// Selection length at which a pick counts as a streak: CubesPicked drops a gear-shift cube of
    /// the picked colour (a coin cube in top gear), and SelectionChanged starts the loop orb sound
    /// and the gear-ready effect.
    /// </summary>
    public int PickupLengthForGearDrop = 8;
    /// <summary>
    /// Percent of RaceLength left at or below which the almost-over message shows; with 20 and a
    /// length of 100 it appears once 20 or less remains.
    /// </summary>
    public float RaceNearEndDistancePercentage = 20f;
    /// <summary>
    /// Relative x that a rival must exceed for GetDirtyTarget to treat it as in front of the
    /// player.
    /// </summary>
    public float MagicNumberOfHowFarIsConsideredToBeFrontOfPlayer = 1f;

    public GameObject CarRaceVisualsObject;
    /// <summary>
    /// Scales summed trick potency into the trick total and trick price that GameOver reports.
    /// </summary>
    public float VisualUnit = 1.2f;
    public float RoadLineWidth = 2f;
    [Header("Temp global rival blocking values")]
    private float RivalBlockAggression;
    /// <summary>
    /// Counts blocks done; checkIfBlockIsAllowed also raises it when progress enters a new block
    /// segment, so it follows the segment index.
    /// </summary>
    private int rivalBlockCount;
    /// <summary>
    /// Number of equal race segments that blocks are spread over; zero or less turns off
    /// window-based blocking.
    /// </summary>
    private int RivalBlockCountInRace;
    /// <summary>
    /// Lane y that the blocking rival left, restored by removeBlock.
    /// </summary>
    private float rivalBlockReturnSide;
    public float RivalStartSpread = 2f;
    public float RivalRandomSpeedAddition = 2f;
    public int TrickRewardRoundAmount = 10;
    public float ShiftupBonusMultiplier = 0.1f;
    public int ShiftupBonusRoundAmount = 10;

    /// <summary>
    /// Window of relative x in which a rival may start a block; the blocker's x is clamped into
    /// this window.
    /// </summary>
    public float TempRivalBlockMinDistance = 3f;
    public float TempRivalBlockMaxDistance = 6.5f;

    public GameObject[] BonusCubePrefabs;
    [Header("Basic cube bonuses and gear shifs. Same order as base cubes.")]
    public int BonusCubeDropRateInsteadMeters = 7;
    public GameObject[] GearShiftPrefabs;
    public float LoopOrbPitch = 2;
    
    [Header("Overtake cubes. In random order.")]
    public GameObject[] OvertakeCubePrefabs;
    [Header("Default rival car prefabs, if they are not set in level data.")]
    public GameObject[] RivalCarFallbackPrefabs;

    public int DifficultyRivalCount { get; set; }

    /// <summary>
    /// Top speed on the speed display scale; currentSpeed and desiredSpeed are fractions of it.
    /// AfterStart replaces it with RelativeMaxSpeed evaluated at the car's performance.
    /// </summary>
    private float carMaxSpeed = 200f;
    private int position = -1;
    private int carMaxGear = 6;
    /// <summary>
    /// True from reaching carMaxGear until the next downshift; while it is set, streaks and full
    /// meters give coin cubes.
    /// </summary>
    private bool isTopGearState = false;
    /// <summary>
    /// Stays set after top gear ends. GameOver clears it when no coins were picked, and the
    /// shift-up bonus is paid only when it is false.
    /// </summary>
    private bool hasReachedTopGearState = false;
    bool hasPickedFourSpecials = false;
    /// <summary>
    /// Normalized speed as a fraction of carMaxSpeed, eased each frame in Update toward
    /// desiredSpeed, which is the target for the current gear.
    /// </summary>
    [HideInInspector] public float currentSpeed = 0f;
    private float desiredSpeed = 0f;
    
    public static event Delegator.Action<int> OnGearChanged;

    /// <summary>
    /// Setting the gear raises OnGearChanged with the new value before storing it, so a handler
    /// that reads carCurGear still sees the old gear. Compound updates such as += also raise the
    /// event.
    /// </summary>
    private int carCurrentGear
    {
        get => carCurGear;
        set
        {
            if (OnGearChanged != null) OnGearChanged(value);
            carCurGear = value;
        }
    }

    private int carCurGear;
    /// <summary>
    /// Gear delta that SelectionChanged predicts for the pending selection; CubesPicked consumes it
    /// and resets it to 0.
    /// </summary>
    int gearChange = 0;
    int pickCount = 0;
    int coinCount = 0;
    int blockerMoves = 0;
    int totalMoves = 0;
    float timeSinceStart = 0f;
    int tricksUsed = 0;

    /// <summary>
    /// Race units still to travel; each pick subtracts move times multi. BuyMoreMoves overwrites it
    /// with the bought amount, and the finish wait sets it to 0.
    /// </summary>
    int currentDistance;
    /// <summary>
    /// Counts doMovements calls; only the first call can force a tutorial block.
    /// </summary>
    int tmp_pickCount = 0;
    /// <summary>
    /// -1 means no block, a rival index means that rival is blocking, and -2 marks a block just
    /// removed until the end of the next doMovements. Every check here treats -2 like -1.
    /// </summary>
    int isBlocked = -1;
    /// <summary>
    /// Fill count for each colour meter, one entry per basic cube type, compared with
    /// AmountOfColourPicsForBonusCube.
    /// </summary>
    List<int> pickedCubeCounts = new List<int>();
    /// <summary>
    /// Parallel per-rival lists: x is the distance ahead of the player (negative is behind) and y
    /// is the lane. spawnRivals creates them ordered from rear to front, and checkPosition re-sorts
    /// the entry it is given.
    /// </summary>
    [HideInInspector] public List<Vector2> rivalPosition = new List<Vector2>();
    /// <summary>
    /// How far each rival moves on the next pick, drawn by getNextRivalMovement.
    /// </summary>
    [HideInInspector] public List<float> rivalNextMove = new List<float>();
    /// <summary>
    /// Progress fractions 0..1 for the race bar: slot 0 is the player and slot Count - i is rival
    /// i, so the highest rival index fills slot 1.
    /// </summary>
    private List<float> rivalDistancesList = new List<float>();
    [HideInInspector] public RaceLevelData raceData;

    private bool halfwayShown = false;
    private bool almostOverShown = false;
    /// <summary>
    /// Rival base speeds for the slowest, middle and fastest rank; AfterStart replaces them with
    /// the difficulty's values.
    /// </summary>
    private float raceSlowest = 0.2f;
    private float raceMidlest = 0.225f;
    private float raceFastest = 0.25f;

    TrickVisuals trickVisuals;

    /// <summary>
    /// Summed potency of the tricks used; trickResultPrice scales the price that GameOver charges
    /// for them.
    /// </summary>
    float totalTrickPotency = 0f;
    float trickResultPrice = 1f;
    /// <summary>
    /// Use count per trick id, passed to ShareRaceOver.
    /// </summary>
    Dictionary<string, int> usedTricks = new Dictionary<string, int>();

    [Header("Flash effect, when player crosses finishline")]
    public Camera SceneCamera;
    public GameObject FinishLineFlashEffect;

    bool TutorialGearShiftDropShown = false;
    bool TutorialPowerupDropShown = false;

    [Header("Finish line things.")]
    public GameObject FinishLinePrefab;
    public float FinishLineSpawnDelay = 7.5f;
    public float BuyMoreMovesDuration = 2f;

    [FormerlySerializedAs("FinishLineSpawnToPlayerTime")]
    public float PlayerArrivalTimeToFinishline = 5f;

    [Header("Secs before player crosses finish line")]
    public float RoadSideParticlesSecsBeforePlayerArrives = 1f;

    [Header("Secs before player car stops")]
    public float PocketParticlesSecsBeforePlayerArrives = 1f;

    public GameObject FinishLineBillboardsPrefab;

    public float BuyMoreMovesTimer { get; set; }
    bool iGiveUp = false;

    RaceEndBillboardEffects endEffects;

    float transformSpeed;

    public float LingerAfterStopped = 3f;
    [Header("Normalized Move Direction")] public Vector3 MoveDirection = Vector3.right;

    [Header("New movement behaviour")] 
    public float AccelerationSpeed = 15f;
    public float MinimumSpeed = 0.15f;
    public float BreakTime = 2f;
    
    public AnimationCurve RelativeMaxSpeed;
    
    /// <summary>
    /// Set in SpawnFinishObject: breakDeceleration brings speed to zero over BreakTime once racing
    /// stops, and breakDistance is where the billboard object is placed.
    /// </summary>
    float breakDeceleration;
    float lastStepAcceleration;
    float breakDistance;

    float endGear;
    float endSpeed;
    /// <summary>
    /// Kilometres per hour per metre per second (3.6); dividing a km/h speed by it gives units per
    /// second.
    /// </summary>
    const float MPS = 3600f / 1000f;
    
    /// <summary>
    /// Running finish coroutine. While it is non-null a second one cannot start, and BuyMoreMoves
    /// clears it so a later finish can start again.
    /// </summary>
    Coroutine flSpawnRtn;
    bool reachedFinishLine = false;

    /// <summary>
    /// Normalized speed gained per gear: with MinimumSpeed 0.15 and 6 gears it is 0.85 / 6 ≈ 0.142,
    /// so gear 6 reaches 1.
    /// </summary>
    float step;
    private bool racing;
    /// <summary>
    /// Selection length from the previous SelectionChanged, used to play the shift-up preview only
    /// when the selection grows past 7.
    /// </summary>
    private int prevSelCount;
    private bool tutorialTopGearMode;
    private GameObject gameOverObjectA;
    private GameObject gameOverObjectB;
    /// <summary>
    /// Allows one trick per pick: CheapTrick clears it and CubesPicked sets it again.
    /// </summary>
    bool trickCanBeUsed = true;

    
    /// <summary>
    /// Logs the level design and copies it into the LevelSpawner when the current node has one, and
    /// resets the tutorial flags.
    /// </summary>
    public override void AfterAwake()
    {
        Debug.Log("RaceLevelDesign @ " + DataMaster.I.CurrentCampaign.CurrentNode.Design);

        usedTutorialPotato = 0;
        tutorialTopGearMode = false;
        LevelSpawner spawner = GetComponent<LevelSpawner>();
        if (spawner)
        {
            if (DataMaster.I.CurrentCampaign.CurrentNode.Design)
                spawner.Design = DataMaster.I.CurrentCampaign.CurrentNode.Design;
        }

        if (CarRaceVisualsObject == null) Debug.LogError("No CarRaceVisualsObject defined in race scene!");
    }

    /// <summary>
    /// Sets up speed, meters and race data from the current node's difficulty, then spawns the
    /// rivals and creates the two finish objects hidden.
    /// </summary>
    public override void AfterStart()
    {
        if (carMaxGear <= 0) carMaxGear = 6;
        carMaxSpeed = RelativeMaxSpeed.Evaluate(DataMaster.I.GetCarPerformance());
        // step uses carMaxGear, so the guard above has to run first.
        step = (1f - MinimumSpeed) / carMaxGear;
        for (var index = 0; index < BasicCubes.Length; index++)
        {
            pickedCubeCounts.Add(0);
        }

        TutorialManager.I.CheckPrefill(pickedCubeCounts);

        isTopGearState = false;
        hasReachedTopGearState = false;
        totalTrickPotency = 0f;

        Delegator.I.TryShowTopGearState(isTopGearState);

        StartCoroutine(frameAfterStart());
        // Level data that is not race data is replaced by defaults, so raceData is set before the
        // assignments below.
        if (!(LevelData is RaceLevelData)) raceData = new RaceLevelData();
        else raceData = LevelData as RaceLevelData;

        if (BonusCubeDropRateInsteadMeters > 0) raceData.AmountOfColourPicsForBonusCube = BonusCubeDropRateInsteadMeters;
        raceData.RaceLength = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).RaceDistance;
        raceData.RaceMoves = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).RaceMoves;

        // Distance counts down from the full race length.
        currentDistance = raceData.RaceLength;
        DifficultyRivalCount = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).RivalCount;

        trickVisuals = Delegator.I.TryGetTrickVisuals();
        if (!trickVisuals) Debug.LogError("No cheap trick visuals, oh dear.");

        raceSlowest = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).DiffMIN;
        raceMidlest = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).DiffMID;
        raceFastest = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).DiffMAX;
        trickResultPrice = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).TrickRewardMultiplier;
        RivalBlockAggression = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).BlockChance;
        RivalBlockCountInRace = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).BlockCount;
        // spawnRivals reads DifficultyRivalCount, currentDistance and the speed bounds set above.
        spawnRivals();

        gameOverObjectA = Instantiate(FinishLinePrefab, CarRaceVisualsObject.transform.position + Vector3.right, Quaternion.identity, transform);
        endEffects = gameOverObjectA.GetComponent<RaceEndBillboardEffects>();
        gameOverObjectA.SetActive(false);

        // breakDistance is still 0 here; SpawnFinishObject moves this object to the stopping point
        // before showing it.
        gameOverObjectB = Instantiate(FinishLineBillboardsPrefab, CarRaceVisualsObject.transform.position + Vector3.right * breakDistance, Quaternion.identity, transform);
        gameOverObjectB.SetActive(false);
    }

    public override void InitChallenge(Challenge challenge)
    {
    }

    /// <summary>
    /// Runs one frame after AfterStart. It initializes the gear display, the car visuals and the
    /// meters from the prefilled counts.
    /// </summary>
    private IEnumerator frameAfterStart()
    {
        yield return null;
        Delegator.I.GearShift(1, false);
        //Message for car visuals that race variables are ready
        CarRaceVisualsObject.SendMessage("InitRace", this, SendMessageOptions.DontRequireReceiver);
        currentSpeed = 0f;
        desiredSpeed = 0f;

        for (int i = 0; i < BasicCubes.Length; ++i)
        {
            // Meter values are fill percentages: 3 of 7 picks gives 42.9.
            Delegator.I.MeterPreviewValueChange(i + 1, (pickedCubeCounts[i] / (float)raceData.AmountOfColourPicsForBonusCube) * 100f);
            Delegator.I.MeterValueChange(i + 1, (pickedCubeCounts[i] / (float)raceData.AmountOfColourPicsForBonusCube) * 100f);
        }

        Delegator.I.SetSpeedNumber(Mathf.Clamp(currentSpeed, 0, carMaxSpeed));

        showDistanceAndPositionChange();
    }

    public override BaseLevelData GetData()
    {
        return raceData;
    }

    public override void AfterOnDestroy()
    {
    }

    public override void StartSoundEvent()
    {
        base.StartSoundEvent();
        StartCoroutine(StartSound());
    }

    private IEnumerator StartSound()
    {
        yield return null;
    }

    /// <summary>
    /// Eases the normalized speed toward the gear target while racing, brakes linearly after the
    /// race ends, and moves the car visuals by the resulting velocity.
    /// </summary>
    void Update()
    {
        if (racing)
        {
            // The target never drops below MinimumSpeed; AccelerationSpeed is the largest change
            // in normalized speed per second.
            currentSpeed = Mathf.MoveTowards(currentSpeed, Mathf.Max(MinimumSpeed, desiredSpeed), Time.deltaTime * AccelerationSpeed);
        }
        else if (0 < currentSpeed)
        {
            // After the finish, speed falls by breakDeceleration per second, so the car stops
            // about BreakTime seconds after racing ends.
            currentSpeed -= breakDeceleration * Time.deltaTime;
        }
        else
        {
            currentSpeed = 0;
        }

        // The car only moves once a LevelSpawner instance exists.
        if (LevelSpawner.I != null)
            CarRaceVisualsObject.transform.position += Vector3.right * GetVelocity() * Time.deltaTime;


        if (Game.I.gogo)
            RaceGearSounds.UpdateSound(carCurGear);
    }

    /// <summary>
    /// Plays the highest-priority entry of SoundQueue once per frame, after the Update calls have
    /// had a chance to add to it.
    /// </summary>
    private void LateUpdate()
    {
        if (SoundQueue.PlayHighestPriority())
        {
        }
    }

    /// <summary>
    /// Units per second: currentSpeed 0.5 with carMaxSpeed 200 gives 100 / 3.6 ≈ 27.8.
    /// </summary>
    public float GetVelocity()
    {
        return (currentSpeed * carMaxSpeed) / MPS;
    }

    /// <summary>
    /// Places the finish line where the car will be after PlayerArrivalTimeToFinishline at its
    /// target speed. It then sets the braking rate, puts the billboards at the stopping point, and
    /// starts finish effects when the player earns stars.
    /// </summary>
    void SpawnFinishObject()
    {
        float speed = Mathf.Max(MinimumSpeed, desiredSpeed);
        // Example: speed 0.5 and carMaxSpeed 200 give 27.8 units/s, so with an arrival time of 5
        // the line is 138.9 ahead.
        float lenFromCurrentSpeed = speed * carMaxSpeed / MPS;
        lenFromCurrentSpeed *= PlayerArrivalTimeToFinishline; // distance from the finish line    
        float delta = speed - currentSpeed;
        // While the car is still accelerating, the line moves further out by half of speed times
        // FinishLineSpawnDelay / AccelerationSpeed.
        if (0 < delta)
        {
            lenFromCurrentSpeed += speed * ((1f / AccelerationSpeed) * FinishLineSpawnDelay) * 0.5f;
        }

        gameOverObjectA.transform.position = CarRaceVisualsObject.transform.position + Vector3.right * lenFromCurrentSpeed;
        gameOverObjectA.SetActive(true);
        breakDeceleration = speed / BreakTime;
        // Adds one more second of travel past the line; with BreakTime 2, linear braking from this
        // speed covers speed * 2 / 2, the same distance.
        breakDistance = speed * carMaxSpeed / MPS;
        breakDistance += lenFromCurrentSpeed;

        Debug.DrawRay(CarRaceVisualsObject.transform.position + Vector3.right * breakDistance, Vector3.up, Color.red, 10);

        if (gameOverObjectB)
        {
            gameOverObjectB.transform.position = CarRaceVisualsObject.transform.position + Vector3.right * breakDistance;
            gameOverObjectB.SetActive(true);
            position = GetPosition();

            // Stars come from the finishing place: 1st gives 3, 2nd gives 2, 3rd gives 1, and 4th
            // or worse gives 0.
            int starsGained = Mathf.Clamp(4 - GetPosition(), 0, 4);

            if (endEffects && 0 < starsGained)
            {
                // Pocket particles fire shortly before the car stops (arrival plus braking time),
                // and road-side particles fire shortly before it crosses the line.
                endEffects.SetupPocketEmitter(PlayerArrivalTimeToFinishline + BreakTime - PocketParticlesSecsBeforePlayerArrives, gameOverObjectB.transform);
                endEffects.SetupRoadSideEmitter(gameOverObjectB.transform.position, PlayerArrivalTimeToFinishline - RoadSideParticlesSecsBeforePlayerArrives, BreakTime);
                if (SceneCamera && FinishLineFlashEffect)
                    StartCoroutine(onFinishLineFlash());
            }
        }
    }

    /// <summary>
    /// Spawns the flash as a child of the camera at the moment the car reaches the finish line.
    /// </summary>
    IEnumerator onFinishLineFlash()
    {
        yield return new WaitForSeconds(PlayerArrivalTimeToFinishline);
        Instantiate(FinishLineFlashEffect, SceneCamera.transform, false);
    }

    /// <summary>
    /// Ends the buy-more-moves wait in finishLineSpawn.
    /// </summary>
    public void IGiveUp()
    {
        iGiveUp = true;
    }

    /// <summary>
    /// Also clears flSpawnRtn and turns picking back on, so play resumes and a later finish can
    /// trigger again.
    /// </summary>
    public void BuyMoreMoves(int moveCount)
    {
        // The bought amount becomes the remaining distance, which cancels the waiting finish.
        currentDistance = moveCount;
        if (DataMaster.I.CountMovesInsteadOrbs)
        {
            raceData.RaceMoves += moveCount;
        }
        else
        {
            // In distance mode the race length grows by the bought amount so progress fractions
            // stay within 0..1.
            raceData.RaceLength += moveCount;
        }

        flSpawnRtn = null;
        IsAllowedToPickOrbs = true;
    }

    /// <summary>
    /// Finishes the race once a pick meets the end condition, and turns off picking at once. With
    /// no stars and no give-up, it waits until moves are bought (and then leaves), the timer runs
    /// out, or the player gives up. Otherwise it waits about FinishLineSpawnDelay - 1 seconds. It
    /// then spawns the finish, calls GameOver, and after PlayerArrivalTimeToFinishline stops racing
    /// so that Update brakes the car.
    /// </summary>
    IEnumerator finishLineSpawn(int starsGained)
    {
        IsAllowedToPickOrbs = false;
        Delegator.I.GameStateChanged();
        if (starsGained <= 0 && !iGiveUp)
        {
            while (currentDistance <= 0 && Time.time < BuyMoreMovesTimer && !iGiveUp) yield return null;
            // A positive distance here means BuyMoreMoves ran, so the race goes on.
            if (0 < currentDistance) yield break;
        }
        else
        {
            Delegator.I.CubeBlockPanelPlacement(-1);
            yield return new WaitForSeconds(FinishLineSpawnDelay - 1 - Time.deltaTime);
        }

        setCheapTrickVisibility(false);
        SpawnFinishObject();

        GameOver();

        yield return new WaitForSeconds(PlayerArrivalTimeToFinishline);

        Delegator.I.CubeBlockPanelPlacement(position);
        CarRaceVisualsObject.SendMessage("ArrivedToGoal", SendMessageOptions.DontRequireReceiver);
        endGear = carCurGear;
        endSpeed = currentSpeed;
        // Clearing racing switches Update to braking with the breakDeceleration that
        // SpawnFinishObject set.
        racing = false;
        RaceGearSounds.StopSound();
        RaceGearSounds.PlayIdleSound();
        Invoke("StopIdleSound", 3f);
    }

    void StopIdleSound()
    {
        RaceGearSounds.StopIdleSound();
    }

    /// <summary>
    /// Starts acceleration; timeSinceStart holds the start time until GameOver turns it into the
    /// elapsed time.
    /// </summary>
    public override void LevelLaunched()
    {
        racing = true;
        RaceGearSounds.Init();
        Delegator.I.SetSpeedNumber(carMaxSpeed * MinimumSpeed, true);
        timeSinceStart = Time.time;
    }


    /// <summary>
    /// Builds the race result and statistics, then hands the end of the level to Game with a delay
    /// that covers finish spawn, arrival, braking and linger times. A negative starsGained means
    /// stars are computed from the current place.
    /// </summary>
    public override void GameOver(int starsGained = -1)
    {
        timeSinceStart = Time.time - timeSinceStart;

        Game.I.playerCanPick = false;
        if (starsGained < 0)
        {
            position = GetPosition();
            starsGained = Mathf.Clamp(4 - GetPosition(), 0, 4);
        }

        isTopGearState = false;
        Delegator.I.TryShowTopGearState(isTopGearState);

        CarRaceVisualsObject.SendMessage("CarRaceOver", starsGained, SendMessageOptions.DontRequireReceiver);

        Delegator.I.TrySetProgress(Game.I.loadState, starsGained);

        int trickPriceToPay = 0;
        if (totalTrickPotency > 0f)
        {
            // Trick price is round(VisualUnit * potency * trickResultPrice), at least
            // TrickRewardRoundAmount, then cut down to a multiple of it; 1.2 * 30 * 1 = 36 gives
            // 30.
            trickPriceToPay = Mathf.Clamp(Mathf.RoundToInt((((float)VisualUnit) * totalTrickPotency * trickResultPrice)), TrickRewardRoundAmount, int.MaxValue);
            trickPriceToPay -= (trickPriceToPay % TrickRewardRoundAmount);
        }

        int shiftupBonusAmount = 0;
        // Top gear counts for the result only if coins were collected; otherwise the shift-up
        // bonus can be paid instead.
        if (hasReachedTopGearState && coinCount <= 0) hasReachedTopGearState = false;
        if (!hasReachedTopGearState && carCurrentGear > 0)
        {
            // The bonus is rounded to ShiftupBonusRoundAmount: gear 3, performance 50, fuel cost 2
            // and multiplier 0.1 give 30, and 30 / 10 = 3 rounds to 3, so the bonus is 30.
            shiftupBonusAmount = (Mathf.RoundToInt((carCurrentGear * DataMaster.I.GetCarPerformance()) * DataMaster.I.GetFuelCost() * ShiftupBonusMultiplier / ShiftupBonusRoundAmount) * ShiftupBonusRoundAmount);
        }

        // The reward is looked up by stars minus one, so three stars read entry 2; the fifth
        // argument is true for places 1 to 3.
        levelResult = new ResultHandlerRace.RaceResultData(
            starsGained,
            coinCount,
            DataMaster.I.GetReward(starsGained - 1),
            position,
            position <= 3,
            Mathf.RoundToInt(VisualUnit * totalTrickPotency),
            hasReachedTopGearState,
            trickPriceToPay,
            shiftupBonusAmount,
            carCurrentGear
        );

        raceStats = new RaceModeStatistics(
            DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).RecommendedPerformance,
            avg.GetAvg("cubes"),
            tricksUsed,
            blockerMoves,
            AdditionalObjectives.IsCompleted
        );

        // With additional objectives on, sharing also needs them completed; three stars are needed
        // in both cases.
        if (AdditionalObjectives.Enabled)
        {
            ShareRaceOver(starsGained >= 3 && AdditionalObjectives.IsCompleted);
        }
        else
        {
            ShareRaceOver(starsGained >= 3);
        }

        MessageSystem.I.ShowRaceFinish();
        reachedFinishLine = true;
        Game.I.GameOver(FinishLineSpawnDelay + PlayerArrivalTimeToFinishline + BreakTime + LingerAfterStopped);
        RaceOverAnalytics(totalTrickPotency, 0f);
    }

    int usedTutorialPotato = 0;

    public override void TutorialPotatoUsage()
    {
        usedTutorialPotato = 1;
    }

    /// <summary>
    /// When aValue is true, shares the tricks used, whether top gear was reached (excluding the
    /// level 9 tutorial top-gear event), the four-specials flag and tutorial item use.
    /// </summary>
    void ShareRaceOver(bool aValue = true)
    {
        if (aValue)
        {
            bool reachedTopGear = !tutorialTopGearMode && hasReachedTopGearState;

            ShareMessages.ShareRaceOver(usedTricks, reachedTopGear, hasPickedFourSpecials, usedTutorialPotato);
        }
    }

    /// <summary>
    /// From PickupLengthForGearDrop upward it plays the loop variation named by count, so count 9
    /// with the default name gives orb_loop_09. Shorter selections stop the loop sound.
    /// </summary>
    private void onSelectionChangedSoundLoop(int count)
    {
        if (PickupLengthForGearDrop <= count)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound(LoopOrbSoundGroupName, 1f, pitch: LoopOrbPitch,
                variationName: VariationName + count.ToString("D2"));
        }
        else
        {
            DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(LoopOrbSoundGroupName);
        }
    }

    [DarkTonic.MasterAudio.SoundGroup] 
    public string LoopOrbSoundGroupName = "Orb_Loop";
    public string VariationName= "orb_loop_";

    /// <summary>
    /// Updates previews while the player drags a selection: meters, gear, movement indicator, block
    /// display and predicted distance. It also leaves gearChange for CubesPicked.
    /// </summary>
    public override void SelectionChanged(int CubeTypeIndex, int SelectedCount)
    {
        onSelectionChangedSoundLoop(SelectedCount);

        gearChange = 0;
        // A selection with no colour index updates only the distance and movement previews.
        if (CubeTypeIndex == -1)
        {
            showDistanceAndPositionChange();
            CarRaceVisualsObject.SendMessage("SetCarMovementIndicatorPosition", Delegator.I.picked.move * (Delegator.I.picked.multi + 1), SendMessageOptions.DontRequireReceiver);
            return;
        }

        // Below the minimum length the pick would not count, so the previews show current values.
        if (SelectedCount < Game.I.lvl.MinSelectionCount)
        {
            Delegator.I.MeterPreviewValueChange(CubeTypeIndex + 1, (pickedCubeCounts[CubeTypeIndex] / (float)raceData.AmountOfColourPicsForBonusCube) * 100f);
            Delegator.I.MeterPreviewValueChange(0, carCurrentGear * 1f / carMaxGear * 100f);
            Delegator.I.ShowMeterBlinkingEffect(CubeTypeIndex + 1, SelectedCount);

            Delegator.I.SetGearPreview(carCurrentGear);
        }
        else
        {
            // With the override on, the meter adds the plain count. Otherwise it adds count times
            // the next multiplier, multi + 1, because CubesPicked increments multi before using
            // it.
            if (BonusCubeDropRateInsteadMeters > 0)
                Delegator.I.MeterPreviewValueChange(CubeTypeIndex + 1, (((float)pickedCubeCounts[CubeTypeIndex] + (float)SelectedCount) / (float)raceData.AmountOfColourPicsForBonusCube) * 100f);
            else
                Delegator.I.MeterPreviewValueChange(CubeTypeIndex + 1, (((float)pickedCubeCounts[CubeTypeIndex] + (SelectedCount * (Delegator.I.picked.multi + 1f))) / (float)raceData.AmountOfColourPicsForBonusCube) * 100f);

            // A hazard and a block each cost one gear, and top gear without a coin in the
            // selection forces a downshift. Example: a hazard plus picked.gear 1 gives 0.
            gearChange = hasHazard() ? -1 : 0;
            gearChange += askBlocked() ? -1 : 0;
            gearChange += Delegator.I.picked.gear;
            if (isTopGearState && Delegator.I.picked.coin == 0)
                gearChange = -1;
            // The gear meter preview is clamped to 0..carMaxGear.
            Delegator.I.MeterPreviewValueChange(0, (Mathf.Clamp(carCurrentGear + gearChange, 0, carMaxGear) * 1f) / carMaxGear * 100f);
            Delegator.I.SetGearPreview(carCurrentGear + Delegator.I.picked.gear);
            Delegator.I.ShowMeterBlinkingEffect(CubeTypeIndex + 1, SelectedCount);
        }

        CarRaceVisualsObject.SendMessage("SetCarMovementIndicatorPosition", Delegator.I.picked.move * (Delegator.I.picked.multi + 1), SendMessageOptions.DontRequireReceiver);

        Delegator.I.TrySetGearReadyVisualEffect(SelectedCount >= PickupLengthForGearDrop);

        // Plays only when the selection grows from 7 to PickupLengthForGearDrop.
        if (SelectedCount == PickupLengthForGearDrop && prevSelCount == 7)
        {
            SoundQueue.Add(ShiftupPreviewSound);
        }

        Delegator.I.TrySetGearDropWarning(!isClear());

        prevSelCount = SelectedCount;

        // The predicted move uses multi + 1 to match the multiplier CubesPicked will apply.
        int pm = Delegator.I.picked.move * (Delegator.I.picked.multi + 1);

        // A takeover selection long enough to count hides the block preview, since that pick would
        // pass the blocker.
        if (isBlocked >= 0)
        {
            if (Delegator.I.picked.takeover > 0 && SelectedCount >= Game.I.lvl.MinSelectionCount)
            {
                CarRaceVisualsObject.SendMessage("ShowBlocking", -1, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                CarRaceVisualsObject.SendMessage("ShowBlocking", isBlocked, SendMessageOptions.DontRequireReceiver);
            }
        }

        showDistanceAndPositionChange(true, pm);
    }

    /// <summary>
    /// Applies a completed pick: the gear change held in gearChange, streak and meter rewards,
    /// distance, rival movement through doMovements, and the finish check. It relies on
    /// SelectionChanged having run for the same selection, since gearChange comes from there.
    /// </summary>
    public override void CubesPicked(int CubeTypeIndex, int SelectedCount)
    {
        trickCanBeUsed = true;
        setTricksButtonsInteractability(true);
        pickCount++;

        if (Delegator.I.picked.special >= 4)
        {
            hasPickedFourSpecials = true;
        }

        // multi grows by one per pick and scales this pick's movement below.
        Delegator.I.picked.multi++;
        // Downshift: at max gear, coin cubes are removed first; the gear drops by one if it is
        // above 0, top gear ends, and the target speed follows the new gear.
        if (gearChange == -1)
        {
            if (carCurrentGear >= carMaxGear)
            {
                Delegator.I.TryRemoveCoinCubes();
            }

            if (carCurrentGear >= 1)
            {
                SoundQueue.Add(GearDownSound);
                carCurrentGear -= 1;
                Delegator.I.GearShift(carCurrentGear + 1);
                MessageSystem.I.ShowShiftDown();
            }

            isTopGearState = false;
            Delegator.I.TryShowTopGearState(isTopGearState);

            // Target speed per gear: MinimumSpeed 0.15 and step 0.142 give 0.575 at gear 3.
            desiredSpeed = MinimumSpeed + step * carCurGear;
            Delegator.I.SetSpeedNumber(carMaxSpeed * desiredSpeed);
        }

        if (Delegator.I.picked.coin > 0 && isTopGearState)
        {
            MessageSystem.I.ShowTopGear();

            if (DataMaster.I.GetCurrentLevel() == 9 && !TutorialManager.I.CheckTutorialSpecialEvent(TutorialEvent.PickedCoin))
            {
                TutorialManager.I.SetTutorialSpecialEvent(TutorialEvent.PickedCoin);
            }
        }

        // An upshift adds picked.gear and clamps to carMaxGear; the first arrival at the cap
        // enters top gear and replaces cubes with coin cubes.
        if (gearChange > 0)
        {
            carCurrentGear += Delegator.I.picked.gear;

            QuestMessages.I.ShiftUpPicked(Delegator.I.picked.gear);

            SoundQueue.Add(GearUpSound);
            Delegator.I.GearShift(carCurrentGear + 1);

            if (carCurrentGear >= carMaxGear)
            {
                carCurrentGear = carMaxGear;
                if (!isTopGearState)
                {
                    MessageSystem.I.ShowTopGear();
                    Delegator.I.TryReplaceWithCoinCubes();

                    isTopGearState = true;
                    hasReachedTopGearState = true;

                    Delegator.I.TryShowTopGearState(isTopGearState);

                    // The level 9 top-gear tutorial shows only if this pick's move leaves distance
                    // remaining.
                    if (DataMaster.I.GetCurrentLevel() == 9 && !TutorialManager.I.CheckTutorialSpecialEvent(TutorialEvent.TopGearModeReached) && currentDistance - (Delegator.I.picked.move * Delegator.I.picked.multi) > 0)
                    {
                        tutorialTopGearMode = true;
                        TutorialManager.I.TryShowTutorialSpecialEvent(TutorialEvent.TopGearModeReached);
                    }
                }
            }

            if (!isTopGearState)
                MessageSystem.I.ShowShiftUp();

            desiredSpeed = MinimumSpeed + step * carCurGear;
            Delegator.I.SetSpeedNumber(carMaxSpeed * desiredSpeed);
        }

        if (SelectedCount >= PickupLengthForGearDrop)
        {
            if (isTopGearState)
            {
                Delegator.I.TryAddCoinCube();
            }
            else
            {
                // The streak reward uses the gear-shift prefab at the same index as the picked
                // colour.
                if (CubeTypeIndex > -1 && GearShiftPrefabs != null && CubeTypeIndex < GearShiftPrefabs.Length)
                {
                    Delegator.I.TryAddCube(GearShiftPrefabs[CubeTypeIndex]);

                    if (!TutorialGearShiftDropShown)
                    {
                        TutorialGearShiftDropShown = true;
                        TutorialManager.I.ShowInGameTutorialMessage(TutorialEventTypes.After_Gear_Drop);
                    }
                }
            }

            MessageSystem.I.ShowStreakNotification(SelectedCount);
        }

        Delegator.I.MeterValueChange(0, carCurrentGear / (float)carMaxGear * 100f);
        Delegator.I.MeterPreviewValueChange(0, carCurrentGear / (float)carMaxGear * 100f);
        Delegator.I.SetGearPreview(carCurrentGear);

        Delegator.I.TrySetGearReadyVisualEffect(false);

        if (CubeTypeIndex > -1)
        {
            // Meter gain is the plain count with the override, otherwise count times multi; 5
            // cubes at multi 2 add 10.
            pickedCubeCounts[CubeTypeIndex] += SelectedCount * (BonusCubeDropRateInsteadMeters <= 0 ? Delegator.I.picked.multi : 1);

            // A full meter gives a bonus cube of that colour (a coin cube in top gear) and then
            // empties.
            if (pickedCubeCounts[CubeTypeIndex] >= raceData.AmountOfColourPicsForBonusCube)
            {
                if (BonusCubePrefabs != null && CubeTypeIndex < BonusCubePrefabs.Length)
                {
                    if (isTopGearState)
                    {
                        Delegator.I.TryAddCoinCube();
                    }
                    else
                    {
                        QuestMessages.I.GaugeFilled(1);
                        Delegator.I.TryAddCube(BonusCubePrefabs[CubeTypeIndex]);
                        MessageSystem.I.ShowBonusSpawnMessage(CubeTypeIndex);

                        if (!TutorialPowerupDropShown)
                        {
                            TutorialPowerupDropShown = true;
                            TutorialManager.I.ShowInGameTutorialMessage(TutorialEventTypes.After_Special_Drop);
                        }
                    }
                }

                pickedCubeCounts[CubeTypeIndex] = 0;
            }

            // With the override on, meters never carry a count over between picks.
            if (BonusCubeDropRateInsteadMeters > 0)
                pickedCubeCounts[CubeTypeIndex] = 0;

            Delegator.I.MeterPreviewValueChange(CubeTypeIndex + 1, (pickedCubeCounts[CubeTypeIndex] / (float)raceData.AmountOfColourPicsForBonusCube) * 100f);
            Delegator.I.MeterValueChange(CubeTypeIndex + 1, (pickedCubeCounts[CubeTypeIndex] / (float)raceData.AmountOfColourPicsForBonusCube) * 100f);
            Delegator.I.ShowMeterBlinkingEffect(CubeTypeIndex + 1, 0f);
        }

        // Remaining distance drops by move times multi before any block limits the move passed on
        // to the visuals.
        int pm = Delegator.I.picked.move * Delegator.I.picked.multi;
        currentDistance -= pm;

        // A takeover pick removes the block; otherwise the player's move is limited to the
        // blocker's next move.
        if (isBlocked >= 0)
        {
            if (Delegator.I.picked.takeover > 0)
            {
                removeBlock();
            }
            else
            {
                pm = Mathf.FloorToInt(rivalNextMove[isBlocked]);
            }
        }

        doMovements(pm);

        coinCount += Delegator.I.picked.coin;
        CarRaceVisualsObject.SendMessage("SetCarMovementIndicatorPosition", 0, SendMessageOptions.DontRequireReceiver);

        gearChange = 0;

        // The race ends on first place with completed objectives (when secondary objectives are
        // on), on using all moves in move mode, or on having no distance left in distance mode.
        if (DataMaster.I.SecondaryObjectivesEnabled && AdditionalObjectives.IsCompleted && GetPosition() == 1 || (DataMaster.I.CountMovesInsteadOrbs && pickCount >= raceData.RaceMoves) || (!DataMaster.I.CountMovesInsteadOrbs && currentDistance <= 0))
        {
            if (flSpawnRtn == null)
            {
                position = GetPosition();
                // Incomplete objectives give -1, which, like 0 stars, opens the buy-more-moves
                // wait.
                int starsGained = !AdditionalObjectives.IsCompleted ? -1 : Mathf.Clamp(4 - GetPosition(), 0, 4);
                if (starsGained <= 0 && !iGiveUp)
                {
                    // A duration of zero or less makes the wait last until moves are bought or the
                    // player gives up.
                    if (BuyMoreMovesDuration > 0f)
                        BuyMoreMovesTimer = Time.time + BuyMoreMovesDuration;
                    else
                        BuyMoreMovesTimer = float.MaxValue;

                    // A zero distance keeps finishLineSpawn waiting until BuyMoreMoves sets a
                    // positive value.
                    currentDistance = 0;

                    UIHelper.ShowBuyMoreMoves();
                }
                flSpawnRtn = StartCoroutine(finishLineSpawn(starsGained));
            }
        }

        tryShowRaceLengthMessages();

        showDistanceAndPositionChange();

        Delegator.I.SetRaceDistanceValues(rivalDistancesList, false);

        RaceGearSounds.OrbCountPitch(SelectedCount, this);
    }

    /// <summary>
    /// Shows the remaining distance or moves together with the place. A prediction shows the value
    /// after the pending pick, clamped to 0..RaceLength in distance mode.
    /// </summary>
    void showDistanceAndPositionChange(bool prediction = false, int pm = 0)
    {
        if (prediction)
        {
            if (DataMaster.I.CountMovesInsteadOrbs)
                Delegator.I.DistanceAndPositionChange(raceData.RaceMoves - (pickCount + 1), GetPosition(), raceData.RaceMoves);
            else
                Delegator.I.DistanceAndPositionChange(Mathf.Clamp(currentDistance - pm, 0, raceData.RaceLength), GetPosition(), raceData.RaceLength);
        }
        else
        {
            if (DataMaster.I.CountMovesInsteadOrbs)
                Delegator.I.DistanceAndPositionChange(raceData.RaceMoves - pickCount, GetPosition(), raceData.RaceMoves);
            else
                Delegator.I.DistanceAndPositionChange(currentDistance, GetPosition(), raceData.RaceLength);
        }
    }

    public override float GetTotalUsedTrickPotency()
    {
        return totalTrickPotency;
    }

    public override int GetLineWidthChangeLength()
    {
        return PickupLengthForGearDrop;
    }

    /// <summary>
    /// While tutorial takeover cubes are defined only the sound plays, since doMovements adds those
    /// cubes; otherwise a random overtake cube is added.
    /// </summary>
    public void AddOverTakeCube()
    {
        if (TutorialManager.I.TakeOverCubes != null && TutorialManager.I.TakeOverCubes.Length > 0)
        {
            SoundQueue.Add(RivalOvertakeSound);
        }
        else
        {
            if (OvertakeCubePrefabs != null && OvertakeCubePrefabs.Length > 0)
            {
                Delegator.I.TryAddCube(OvertakeCubePrefabs[Random.Range(0, OvertakeCubePrefabs.Length)]);
                SoundQueue.Add(RivalOvertakeSound);
            }
        }
    }

    public override void DebugSetDistance(int dist)
    {
        currentDistance = dist;
    }

    /// <summary>
    /// Clears the current block when one is active and the pending selection has no takeover, and
    /// removes the block's overtake cube.
    /// </summary>
    public void RemoveHazard()
    {
        if (askBlocked() == true)
        {
            removeBlock();
            Delegator.I.TryRemoveOvertakeCube();
            if (isClear())
            {
                Delegator.I.TrySetGearDropWarning(false);
            }
        }
    }

    /// <summary>
    /// Chooses a trick target: the blocker if there is one, else the nearest rival further ahead
    /// than MagicNumberOfHowFarIsConsideredToBeFrontOfPlayer, else the frontmost rival. Example: x
    /// values -3, 2, 5 with threshold 1: the first pass picks 5 (index 2), and the second lowers
    /// that to 2 (index 1).
    /// </summary>
    public int GetDirtyTarget()
    {
        float minDistance = float.MinValue;
        int target = 0;

        if (isBlocked > -1) return isBlocked;

        for (int i = 0; i < rivalPosition.Count; i++)
        {
            if (rivalPosition[i].x > minDistance)
            {
                minDistance = rivalPosition[i].x;
                target = i;
            }
        }

        // This pass can only lower minDistance, so when no rival passes the threshold the
        // frontmost rival stays the target.
        for (int i = 0; i < rivalPosition.Count; i++)
        {
            if (rivalPosition[i].x > MagicNumberOfHowFarIsConsideredToBeFrontOfPlayer)
            {
                if (rivalPosition[i].x < minDistance)
                {
                    minDistance = rivalPosition[i].x;
                    target = i;
                }
            }
        }
        return target;
    }

    /// <summary>
    /// Refreshes the race bar after rival positions change outside a pick.
    /// </summary>
    public void UpdateDistances()
    {
        showDistanceAndPositionChange();
        for (int i = 0; i < rivalPosition.Count; i++)
        {
            // Fraction of the race covered by rival i: length 100, 40 left and x 5 give 0.65.
            rivalDistancesList[rivalPosition.Count - i] = Mathf.Clamp((raceData.RaceLength - currentDistance + rivalPosition[i].x) / (raceData.RaceLength * 1f), 0f, 1f);
        }

        Delegator.I.SetRaceDistanceValues(rivalDistancesList, false);
    }

    /// <summary>
    /// Execute a cheap trick
    /// </summary>
    /// <param name="id">the id of the trick</param>
    public void CheapTrick(string id)
    {
        // The flag is cleared before the lookups, so a failed trick still uses up this pick's
        // trick.
        if (!trickCanBeUsed) return;
        trickCanBeUsed = false;

        if (!trickVisuals)
        {
            Debug.LogError("Trying to do dirty tricks, but no container attached.");
            return;
        }

        TrickContainer container = Delegator.I.TryGetTrickDataContainer();
        CheapTrick t = container.FindTrick(id);
        if (t == null)
        {
            Debug.LogError("No such trick exists: " + id);
            return;
        }

        TrickVisual v = trickVisuals.FindVisual(id);
        if (v == null)
        {
            Debug.LogError("Couldn't find trick " + id);
            return;
        }

        MessageSystem.I.ShowDirtyTrickMessage(v.MessageID);

        tricksUsed++;
        // Potency adds up for the end price in GameOver.
        totalTrickPotency += t.Potency;

        if (usedTricks.ContainsKey(id)) usedTricks[id] = usedTricks[id] + 1;
        else usedTricks.Add(id, 1);

        AnalyticsHandler.I.TrySendDirtyTrickUsageData(id);

        QuestMessages.I.TrickUsed(id);

        int targ = GetDirtyTarget();

        // StartCoroutine runs the steps up to the first yield at once, so immediate actions take
        // effect before the block check below.
        StartCoroutine(DirtySteps(targ, v, t));

        // Hitting the blocker also clears the block.
        if (targ == isBlocked)
        {
            RemoveHazard();
        }
    }

    /// <summary>
    /// Runs the trick's steps in order: IYield steps are awaited, and IAction steps act on this
    /// scene and the target. Afterwards the target is settled in its lane and list order, and the
    /// buttons come back only if a pick happened in the meantime.
    /// </summary>
    IEnumerator DirtySteps(int opponent, TrickVisual trick, CheapTrick TrickData)
    {
        setTricksButtonsInteractability(false);
        foreach (var step in trick.Steps)
        {
            SO_TrickBase _base = (SO_TrickBase)step;
            if (_base != null)
            {
                if (_base is IYield)
                {
                    yield return (_base as IYield).Enumerator();
                }
                else if (_base is IAction)
                {
                    (_base as IAction).Action(this, opponent, TrickData);
                }
            }
        }
        checkRestingPoint(opponent);
        if (trickCanBeUsed)
            setTricksButtonsInteractability(true);

        showDistanceAndPositionChange();
    }

    public void setCheapTrickVisibility(bool value)
    {
        CheapTrickButton.SetCheapTrickVisibility(value);
    }

    public void setTricksButtonsInteractability(bool isVisible)
    {
        CheapTrickButton.SetCheapTrickInteractability(isVisible);
    }

    /// <summary>
    /// Advances the rivals by one pick. Each rival's x changes by its own pending move minus the
    /// player's move pm, then a new move is drawn. It also rolls for a block and a hazard and
    /// reports progress and the player's move to the visuals.
    /// </summary>
    void doMovements(int pm)
    {
        totalMoves++;

        if (isBlocked > -1)
        {
            // While blocked, the player cannot out-move the blocker; a smaller move makes the
            // blocker match it, so the blocker stays in place ahead.
            if (pm > rivalNextMove[isBlocked])
            {
                pm = Mathf.FloorToInt(rivalNextMove[isBlocked]);
            }
            else
            {
                rivalNextMove[isBlocked] = pm;
            }
            blockerMoves++;
        }

        // Player progress goes in slot 0: length 100 with 40 left gives 0.6.
        rivalDistancesList[0] = Mathf.Clamp((raceData.RaceLength - currentDistance) / ((float)raceData.RaceLength), 0f, 1f);

        int rivalsBehind = 0;

        tmp_pickCount++;
        int rivalBlockRand = -1;
        // On the first pick of tutorial campaign levels 11 and 12, the trick target becomes a
        // forced block candidate; it still needs the aggression roll.
        if (tmp_pickCount == 1 && TutorialManager.I.TutorialCampaignID == DataMaster.I.CurrentCampaign.ID)
        {
            if (DataMaster.I.CurrentLevel == 11 || DataMaster.I.CurrentLevel == 12)
            {
                rivalBlockRand = GetDirtyTarget();
            }
        }

        for (int i = 0; i < rivalPosition.Count; i++)
        {
            // Example: a rival next move of 2.5 against a player move of 3 moves the rival's x
            // back by 0.5.
            float rivalPM = rivalNextMove[i] - pm;

            rivalNextMove[i] = getNextRivalMovement(i);
            rivalPosition[i] = new Vector2(rivalPosition[i].x + rivalPM, rivalPosition[i].y);

            // IF the road is clear, and rival is between given safe space, AND the program decides to block, do the block.
            if (isClear() && (rivalPosition[i].x >= TempRivalBlockMinDistance && rivalPosition[i].x <= TempRivalBlockMaxDistance && checkIfBlockIsAllowed() == true || rivalBlockRand == i))
            {
                // Reached when the road is clear and either the rival is inside the block window
                // and checkIfBlockIsAllowed agrees, or it is the forced candidate. Once one rival
                // blocks, isClear fails for the rest of the loop.
                if (Random.Range(0f, 100f) < RivalBlockAggression)
                {
                    rivalBlockCount++;
                    rivalBlockReturnSide = rivalPosition[i].y;

                    // The blocker moves into the window and into lane 0, in front of the player.
                    rivalPosition[i] = new Vector2(Mathf.Clamp(rivalPosition[i].x, TempRivalBlockMinDistance, TempRivalBlockMaxDistance), 0f);
                    isBlocked = i;
                    //visual prefabs sent the event.
                    CarRaceVisualsObject.SendMessage("ShowBlocking", i);
                    AddOverTakeCube();
                    SoundQueue.Add(RoadBlockedSound);
                    Delegator.I.TrySetGearDropWarning(true);

                    MessageSystem.I.ShowRoadBlocked();
                }
            }

            // A value above 1 means the rival is past the finish; the stored value is clamped.
            float posit = ((raceData.RaceLength - currentDistance + rivalPosition[i].x) / ((float)raceData.RaceLength));
            if (posit > 1f) rivalsBehind++;
            rivalDistancesList[rivalPosition.Count - i] = Mathf.Clamp(posit, 0f, 1f);
        }

        // Turns the just-removed marker back into the plain no-block value.
        if (isBlocked == -2)
        {
            isBlocked = -1;
        }

        // Hazards are rolled only when there is neither a block nor a hazard.
        if (isClear())
        {
            tryCreateHazard(Random.Range(0f, 100f));
        }

        // Tutorial takeover cubes are added on every pick while they are defined.
        if (TutorialManager.I.TakeOverCubes != null && TutorialManager.I.TakeOverCubes.Length > 0)
        {
            for (int i = 0; i < TutorialManager.I.TakeOverCubes.Length; ++i)
                Delegator.I.TryAddCube(TutorialManager.I.TakeOverCubes[i]);
        }

        CarRaceVisualsObject.SendMessage("PlayerMovement", pm, SendMessageOptions.DontRequireReceiver);

    }

    /// <summary>
    /// Creates slot 0 for the player and one entry per rival in a grid: rival i starts at x = (i +
    /// 1) * RivalStartSpread, with lanes alternating ±RoadLineWidth from a random first lane. With
    /// spread 2 and three rivals, x is 2, 4 and 6.
    /// </summary>
    void spawnRivals()
    {
        rivalDistancesList.Add(0);

        int laneOffset = Random.Range(0, 2);
        for (int i = 0; i < DifficultyRivalCount; i++)
        {
            // Set rivals to grid
            rivalPosition.Add(new Vector2((i + 1f) * RivalStartSpread, ((i + laneOffset) % 2 != 0) ? -RoadLineWidth : RoadLineWidth));
            rivalNextMove.Add(getNextRivalMovement(i));
            rivalDistancesList.Add(0);
        }

        for (int i = 0; i < rivalPosition.Count; i++)
        {
            rivalDistancesList[rivalPosition.Count - i] = Mathf.Clamp((raceData.RaceLength - currentDistance + rivalPosition[i].x) / ((float)raceData.RaceLength * 1f), 0f, 1f);
        }

        Delegator.I.SetRaceDistanceValues(rivalDistancesList, true);
    }

    /// <summary>
    /// Place is 1 plus the number of rivals at or ahead of the player: x values -1, 0, 3 give 3.
    /// </summary>
    public int GetPosition()
    {
        int pos = 1;
        foreach (Vector2 p in rivalPosition)
        {
            if (p.x >= 0) pos++;
        }

        return pos;
    }

    /// <summary>
    /// Speed on the carMaxSpeed scale, unlike GetVelocity's units per second.
    /// </summary>
    public float getCarSpeed()
    {
        return currentSpeed * carMaxSpeed;
    }

    public bool isClear()
    {
        return !askBlocked() && !hasHazard();
    }

    bool askBlocked()
    {
        return ((isBlocked > -1) && (Delegator.I.picked.takeover == 0)); // having takeover means you just overtake the rival. It doesnt really matter where in lane youre in.
    }

    /// <summary>
    /// Returns the blocker to its lane, or to just behind the player when overtaken. It sets the
    /// blocker's next move to -0.2, so the blocker drops back by more than the player's next move,
    /// then fixes overlaps and list order through checkRestingPoint. isBlocked must hold a rival
    /// index on entry.
    /// </summary>
    void removeBlock(bool overtaken = false)
    {
        if (overtaken == true)
        {
            rivalPosition[isBlocked] = new Vector2(-0.2f, rivalBlockReturnSide);
        }
        else
        {
            rivalPosition[isBlocked] = new Vector2(rivalPosition[isBlocked].x, rivalBlockReturnSide);
        }

        rivalNextMove[isBlocked] = -0.2f;
        checkRestingPoint(isBlocked);
        isBlocked = -2;
        CarRaceVisualsObject.SendMessage("ShowBlocking", -1);

        MessageSystem.I.ShowRivalOvertake();
    }

    public int hazardCount { get; set; }

    private bool hasHazard()
    {
        return hazardCount > 0;
    }

    /// <summary>
    /// Counts active hazards, up for true and down for false; hasHazard is true while the count is
    /// positive.
    /// </summary>
    public void showHazard(bool b)
    {
        hazardCount += (b == false) ? -1 : 1;
        Delegator.I.ShowGearDropWarning(b);
    }

    /// <summary>
    /// Adds a random hazard cube and its visual when the 0..100 roll is below HazardChance; if
    /// either resource fails to load from Race/Hazards, nothing is added.
    /// </summary>
    private void tryCreateHazard(float chance)
    {
        if (chance < raceData.HazardChance && raceData.HazardPrefabs != null && raceData.HazardPrefabs.Length > 0)
        {
            int hazIndex = Random.Range(0, raceData.HazardPrefabs.Length);

            GameObject cube = Resources.Load("Race/Hazards/" + raceData.HazardPrefabs[hazIndex].HazardCubePrefabResourceName) as GameObject;
            GameObject visual = Resources.Load("Race/Hazards/" + raceData.HazardPrefabs[hazIndex].HazardVisualPrefabResourceName) as GameObject;
            if (cube != null && visual != null)
            {
                Delegator.I.TryAddCube(cube);
                if (CarRaceVisualsObject)
                {
                    CarRaceVisualsObject.SendMessage("AddHazardVisual", visual, SendMessageOptions.DontRequireReceiver);
                }
                showHazard(true);
                SoundQueue.Add(RoadBlockedSound);
            }
        }
    }

    /// <summary>
    /// Base move for rival i by its rank from the end of the list: the last rival moves at
    /// raceFastest, the next halfway between middle and fastest, the third from last at
    /// raceMidlest, and earlier ones rise from raceSlowest. With 5 rivals and bounds 0.2, 0.225,
    /// 0.25, indices 4 to 0 give 0.25, 0.2375, 0.225, 0.2125 and 0.2.
    /// </summary>
    float getNextRivalMovement(int i)
    {
        float speed = 4f;
        int rivalIndex = DifficultyRivalCount - i;

        if (rivalIndex < 3)
        {
            speed = raceMidlest + ((raceFastest - raceMidlest) / rivalIndex);
        }
        else if (rivalIndex == 3)
        {
            speed = raceMidlest;
        }
        else
        {
            speed = raceSlowest + ((raceMidlest - raceSlowest) / (DifficultyRivalCount - 3) * i);
        }

        float rnd = Random.Range(0f, RivalRandomSpeedAddition);

        // Let difficulty affect next rival speed based on player performance
        float difficultyWeight = DataMaster.I.AIMovementPenaltyFromPlayerCarPerformance.Evaluate(DataMaster.I.GetCarPerformance());

        // Adds a random amount up to RivalRandomSpeedAddition and subtracts a penalty read from a
        // curve at the player's car performance.
        return speed + rnd - difficultyWeight;
    }

    /// <summary>
    /// Keeps a rival from overlapping another: if a rival in the same lane is within 4 units, this
    /// one is placed 4.05 behind it and checked again; then its list order is fixed.
    /// </summary>
    void checkRestingPoint(int rival)
    {
        for (int i = 0; i < rivalPosition.Count; i++)
        {
            if (i != rival)
            {
                if (rivalPosition[i].y == rivalPosition[rival].y)
                {
                    if (Mathf.Abs(rivalPosition[i].x - rivalPosition[rival].x) < 4)
                    {
                        rivalPosition[rival] = new Vector2(rivalPosition[i].x - 4.05f, rivalPosition[rival].y);
                        checkRestingPoint(rival);
                        return;
                    }
                }
            }
        }
        checkPosition(rival);
    }

    /// <summary>
    /// Moves entry c toward the front of the list while an earlier entry has a larger x, swapping
    /// the position entries and telling the visuals which indices swapped.
    /// </summary>
    void checkPosition(int c)
    {
        for (int i = c - 1; i >= 0; i--)
        {
            if (rivalPosition[i].x > rivalPosition[c].x)
            {
                Vector2 tmp = rivalPosition[i];
                rivalPosition[i] = rivalPosition[c];
                rivalPosition[c] = tmp;

                if (CarRaceVisualsObject != null) CarRaceVisualsObject.SendMessage("SwapPositions", new Vector2(i, c), SendMessageOptions.DontRequireReceiver);

                c = i;
            }
        }
    }

    /// <summary>
    /// Allows a block while progress is in the segment matching rivalBlockCount, using integer
    /// maths. Example: length 100 and 4 blocks give segments of 25, and 30 covered gives 30 / 25 =
    /// 1. With a count of 0, the first test raises it to 1 and the second returns true; after that
    /// block the count is 2, and the next chance comes at 50 covered.
    /// </summary>
    private bool checkIfBlockIsAllowed()
    {
        if (RivalBlockCountInRace <= 0) return false;
        if (((raceData.RaceLength - currentDistance) / (raceData.RaceLength / RivalBlockCountInRace)) > rivalBlockCount)
        {
            rivalBlockCount++;
        }

        if (!isClear()) return false;

        if (((raceData.RaceLength - currentDistance) / (raceData.RaceLength / RivalBlockCountInRace)) == rivalBlockCount)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override ChallengeResultData ChallengeOverRetrieveResult()
    {
        Debug.LogError("ChallengeResult Not implemented, maybe you should.");
        return null;
    }

    /// <summary>
    /// In distance mode only, shows the almost-over and halfway messages once each, checking the
    /// near-end case first.
    /// </summary>
    void tryShowRaceLengthMessages()
    {
        if (!DataMaster.I.CountMovesInsteadOrbs)
        {
            if (currentDistance <= 0)
                return;

            if (currentDistance <= ((float)raceData.RaceLength * (RaceNearEndDistancePercentage / 100f)) && !almostOverShown)
            {
                almostOverShown = true;
                MessageSystem.I.ShowRaceAlmostOverMessage();

            }
            else if (currentDistance <= (float)raceData.RaceLength * 0.5f && !halfwayShown)
            {
                halfwayShown = true;
                MessageSystem.I.ShowRaceHalfwayMessage();
            }
        }
    }
}
