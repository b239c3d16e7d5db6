/*
 * Runs a timed boat level in which the boat takes on water over the mission time while the player
 * picks cube types to steer or bail. The run ends through GameOver once the water level passes 1.
 * AfterAwake chooses the level data by game mode and binds the boat. AfterStart places the record
 * and medal markers, the UI meters and the side bounds. AfterLevelLaunched then starts the boat,
 * the obstacle manager and two coroutines. BoatSceneUpdate runs each frame: it fills water, tracks
 * distance and the highest point, and rewrites distanceList, the fractions that drive the race
 * distance bar through Delegator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BoatScene : SceneTimedBase {
    #region Audio
    [Header("Audios")]
    [DarkTonic.MasterAudio.SoundGroup] public string EngineGroup;
    [DarkTonic.MasterAudio.SoundGroup] public string DeathGroup;
    [DarkTonic.MasterAudio.SoundGroup] public string SteerGroup;
    /// <summary>
    /// Bus whose pitch follows the pitch value sent by the boat's steer event.
    /// </summary>
    public string EngineBus;
    [DarkTonic.MasterAudio.SoundGroup] public string WaterBailingGroup;

	#endregion
	#region Public Vars
	[Header("Scene Camera")]
    public GameObject CamRoot;
    [Header("Race distance Objects")]
    public Transform PersonalRecord;
    /// <summary>
    /// Element i is moved to the z of MedalHeights[i]; elements beyond the medal count are left
    /// where they are.
    /// </summary>
    public Transform[] MedalObjects;
    [Header("Side bumpers")]
    public GameObject LeftBounds;
    public GameObject RightBounds;
    public AnimationCurve TurnTimePerCube;
    [Header("Default Level Data")]
    public BoatLevelData Data;



    #region Race Distance Indicator Variables
    [Header("Some UI stuff")]
    public float RaceDistanceTrackerCap = 500;
    //Interval in seconds to render. 0.05 means 20 times a second
    public float HeightIndicatorUpdateInterval = 0.1f;
    #endregion

    #region Scene Attributes
    [Header("Scene Values")]
    public bool LoadLevelData = true;
    [Header("Adjusts how close the objects spawn to the edge")]
    public float SpawnWidthOffset = 0.5f;
    /// <summary>
    /// The side bounds sit at plus and minus half this value, so 25 places them at x = -12.5 and x
    /// = 12.5.
    /// </summary>
    public float LevelWidth = 25f;
    public float SpawnOffset = 30f;
    /// <summary>
    /// Copied into the water fill meter's warning threshold in AfterStart.
    /// </summary>
    public float WaterMeterWarningThreshold = 0.8f;
    #endregion

    #region Race distance icon vars
    [Header("Race distance icon IDs")]
    public string PlayerIconID = "BOAT_PLAYER";
    public string HighscoreIconID = "PERSONAL_BEST";
    public string BronzeMedalID = "BRONZE";
    public string SilverMedalID = "SILVER";
    public string GoldMedalID = "GOLD";
    #endregion

    #region MindTricks
    [Header("MindTrick :-)")]
    public float BoundaryStep = 5f;
    #endregion

    #region Boat Data
    [Header("Boat Vars")]
    public float RotationHardCap = 90f;
    public float RotationSoftCap = 45f;
    public float RotationSoftCapForce = 5f;
    public float TurnForce = 2.5f;
    public float TurnTimeMax = 0.8f;
    #endregion
    [Header("Water fill up speed to the desired water level")]
    public float WaterFillSmoothness = 1f;
    #endregion
    #region Private Vars
    #region Race Distance Indicator Variables
    /// <summary>
    /// In arcade mode this holds one fraction per medal, then the record fraction if the record is
    /// not yet broken, then the player. With three medals and a record, the player entry is index
    /// 4.
    /// </summary>
    List<float> distanceList = new List<float>();
    #endregion

    private Toybota boat = null;
    public Toybota GetBoat {
        get { return boat; }
    }

    private BoatObstManager obsMngr;
    /// <summary>
    /// Z distance from the camera root to the boat, taken once in AfterAwake; LateUpdate keeps the
    /// camera that far behind the boat.
    /// </summary>
    private float camOff = 0f;
    private float timer = 0f;
    /// <summary>
    /// Count of medal heights passed so far; GameOver uses it as the star count when no count is
    /// given.
    /// </summary>
    private int nextHeightIndex = 0;
    private SimpleDistanceUI distMeter = null;
    private UIFillMeter fillMeter = null;
    private float endScore = 0;
    private float travDist = 0;

    private float record = 0;
    private bool brokeRecord = false;
    private int playerIconIdx;
    /// <summary>
    /// Largest floored, non-negative boat z reached during the run.
    /// </summary>
    private int highestPoint = 0;
    private int starsGained = 0;//Used for showing share, when receiving a gold star.
    #endregion
    #region Init Overload
    /// <summary>
    /// Set the level data
    /// </summary>
    public override void AfterAwake() {
		// Arcade mode takes the scene's LevelData only when it is BoatLevelData and LoadLevelData
		// is set. Challenge mode takes the selected challenge's level data. Otherwise the
		// inspector Data stays in place.
		if (Game.I.GameMode == GAMEMODE.ARCADE) { if (LevelData is BoatLevelData && LoadLevelData) {

			Data = LevelData as BoatLevelData;
		} else if (LoadLevelData) {
					Debug.LogError("Failed to load boat data. " + LevelData.GetType());

			}else{
            Debug.LogWarning("LoadLevelData is false, did you forget it?");
        }
    } else if (Game.I.GameMode == GAMEMODE.CHALLENGE) {
			ChalBoatDistance chall = DataMaster.I.SelectedChallenge as ChalBoatDistance;
			if (chall){
				Data = chall.BoatLevelData;
			}
		}
		boat = FindObjectOfType<Toybota>();
        boat.SteerEvent += onSteerSound;
        obsMngr = FindObjectOfType<BoatObstManager>();

        if (!boat) {
            Debug.LogError("No Toybota found.");
        } else {
            boat.Initialize(this);
            if (CamRoot) {
                // For example, a boat at z 10 and a camera root at z 2 give camOff 8.
                camOff = boat.transform.position.z - CamRoot.transform.position.z;
            }
        }
    }

    public override void InitChallenge(Challenge challenge) {
        ChalBoatDistance chall = challenge as ChalBoatDistance;
        // Data is replaced only when the challenge carries its own level data.
        if(chall.BoatLevelData != null) {
            Data = chall.BoatLevelData;
        }
        if (chall.IsMultiplayer)
            initMultiplayer(chall);
        else
            initSingleplayer(chall);
    }

    private void initMultiplayer(ChalBoatDistance boat) {
       
    }
    private void initSingleplayer(ChalBoatDistance boat) {

    }

    public override void ChallengeCheat(int pos) {
        // Ignores pos; BoatSceneUpdate overwrites travDist from the boat's z on its next frame.
        travDist = 200;
    }
    #endregion
    /// <summary>
    /// Solve UI stuff here and also give the order to the toybota and the obstmanager to run
    /// </summary>
    public override void AfterStart() {
        if (boat) {
            Vector3 playerPos = boat.transform.position;
            SetStartDistance(playerPos.z);
        }

        GameObject go = FindUIObjectThatContains("distance");
        if (go) { distMeter = go.GetComponent<SimpleDistanceUI>(); }
        go = FindUIObjectThatContains("waterfill");
        if (go) {
            fillMeter = go.GetComponent<UIFillMeter>();
            fillMeter.WarningTreshold = WaterMeterWarningThreshold;
        }

        if (Game.I.GameMode == GAMEMODE.ARCADE) {
            // The personal best for the current level sets the bar's scale and decides whether a
            // record marker is added.
            SetRaceDistanceBar(Delegator.I.TryGetPersonalBest(DataMaster.I.CurrentLevel));
            if (PersonalRecord != null) {
                float personalRecord = DataMaster.I.GetPersonalBest(DataMaster.I.GetCurrentLevel());

                // With no positive record the marker is placed at z -100; otherwise it goes to the
                // negated record.
                if (personalRecord <= 0) {
                    PersonalRecord.position = new Vector3(PersonalRecord.position.x, PersonalRecord.position.y, -100f);
                } else {
                    PersonalRecord.position = new Vector3(PersonalRecord.position.x, PersonalRecord.position.y, -personalRecord);
                }
            }
            if (MedalObjects != null) {
                for (int i = 0; i < Data.MedalHeights.Length; i++) {
                    if (MedalObjects.Length > i && MedalObjects[i] != null) {
                        // Medal markers reuse the record marker's x and y and change only z.
                        MedalObjects[i].position = new Vector3(PersonalRecord.position.x, PersonalRecord.position.y, Data.MedalHeights[i]);
                    }
                }
            }
        }
        if (!obsMngr) { Debug.LogError("Couldn't find obstacle manager :|"); } else {
            obsMngr.Setup(this);
        }

        if (fillMeter) {
            fillMeter.SetValue(0f);
        }
        if (distMeter) {
            // Shown with one decimal, so z 12.37 reads "12.4".
            distMeter.UpdateText(boat.transform.position.z.ToString("0.0"));
        }

        // Bounds start level with the boat's y and z, half the level width to each side.
        LeftBounds.transform.localPosition = new Vector3(-LevelWidth / 2, boat.transform.position.y, boat.transform.position.z);
        RightBounds.transform.localPosition = new Vector3(LevelWidth / 2, boat.transform.position.y, boat.transform.position.z);
        // Unsubscribed in AfterOnDestroy so the handler does not outlive the scene.
        Delegator.I.OnPreScreenStart += engineSoundOn;
    }
    /// <summary>
    /// Setting the distance bar
    /// </summary>
    /// <param name="aRecord"> Personal record of the goal.</param>
    private void SetRaceDistanceBar(float aRecord) {
        if (Game.I.GameMode == GAMEMODE.ARCADE) {
            this.record = aRecord;
            // A zero record counts as already broken, so no record entry or icon is added.
            if (Mathf.Approximately(this.record, 0f)) {
                brokeRecord = true;
            }
			// Example: medals 100, 200 and 300 with record 350 give cap 350, medal fractions 0.29,
			// 0.57 and 0.86, record 1.0, and a player entry of 0 at index 4.
			if (Data.MedalHeights[Data.MedalHeights.Length-1] < record) {
				RaceDistanceTrackerCap = record;
			} else {
				RaceDistanceTrackerCap = Data.MedalHeights[Data.MedalHeights.Length-1];
			}

			if (Data != null) {
                for (int i = 0; i < Data.MedalHeights.Length; i++) {
                    distanceList.Add(Data.MedalHeights[i] / RaceDistanceTrackerCap);
                }
            }
            if (!brokeRecord) {
                distanceList.Add(record / RaceDistanceTrackerCap);
            }
            // Slots 0 to 2 hold the medal icons. The player slot comes right after the record
            // slot, or after the medals when there is no record, which matches a list with three
            // medal entries.
            playerIconIdx = brokeRecord ? 3 : 4;
            distanceList.Add(0.0f);
            
			Delegator.I.SetRaceDistanceValues(distanceList, true, playerIconIdx);
            Delegator.I.ReplaceDistanceImage(0, BronzeMedalID);
            Delegator.I.ReplaceDistanceImage(1, SilverMedalID);
            Delegator.I.ReplaceDistanceImage(2, GoldMedalID);

            if (!brokeRecord) {
                Delegator.I.ReplaceDistanceImage(3, HighscoreIconID);
                Delegator.I.ReplaceDistanceImage(4, PlayerIconID);
                playerIconIdx = 4;
            } else {
                Delegator.I.ReplaceDistanceImage(3, PlayerIconID);
                playerIconIdx = 3;
            }
        }
    }

    /// <summary>
    /// Called from BoatSceneUpdate in arcade mode once the floored distance passes the last medal
    /// height, so the bar rescales as the boat goes beyond it.
    /// </summary>
    public void UpdateHeightList(float aHighestPoint) {
        if (Game.I.GameMode == GAMEMODE.ARCADE) {
            float trueRecord = record;
            if (trueRecord < aHighestPoint)
                trueRecord = aHighestPoint;
            if (Data != null) {
                for (int i = 0; i < Data.MedalHeights.Length; i++) {
                    // Once the boat passes the last medal, medal fractions are measured against
                    // the larger of the record and the highest point reached, e.g. medal 300 at
                    // a highest point of 400 above the record gives 0.75.
                    distanceList[i] = Data.MedalHeights[i] / trueRecord;
                }
            }
            // The record entry exists only when the list has more than four entries, so index 3 is
            // rescaled just in that case.
            if (distanceList.Count > 4) { distanceList[3] = record / trueRecord; }
        }
    }

    #region Scene Override
    public override BaseLevelData GetData() {
        return Data;
    }
    #endregion

    #region Level Override
    /// <summary>
    /// Actually starting the coroutine where the scene is being handled
    /// </summary>
    public override void AfterLevelLaunched() {
        // Runs after AfterStart has set up the meters and the obstacle manager, which both
        // coroutines and Go rely on.
        boat.Go();
        StartCoroutine(BoatSceneUpdate());
        StartCoroutine(DistanceTracker());
        obsMngr.Go();
    }
    public override void AfterOnDestroy() {
        Delegator.I.OnPreScreenStart -= engineSoundOn;
    }
    #endregion
    #region Audio Functions
    private void engineSoundOff() {
        DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(EngineGroup);
    }
    private void engineSoundOn() {
        DarkTonic.MasterAudio.MasterAudio.PlaySound(EngineGroup);

    }
    private void deathSound() {
        DarkTonic.MasterAudio.MasterAudio.PlaySound(DeathGroup);
    }
    private void onSteerSound(float pitch) {
        DarkTonic.MasterAudio.MasterAudio.ChangeBusPitch(EngineBus, pitch);
    }
    #endregion
    #region Cube Picker Functions

    /// <summary>
    /// Applies the picked cubes to the boat.
    ///first type -> turn left, second type -> turn right,
    ///third type -> bail water out of the boat. Picked coins are added.
    /// </summary>
    /// <param name="CubeTypeIndex"></param>
    /// <param name="SelectedCount"></param>
    public override void CubesPicked(int CubeTypeIndex, int SelectedCount) {
        // Delegator supplies the picked values: move is the turn amount, with type 0 turning by
        // its negative, value is the amount of water bailed, and coin is the number of coins.
        pickedData d = Delegator.I.picked;
        if (CubeTypeIndex == 0)
            boat.TurnDir(-d.move);
        if (CubeTypeIndex == 1)
            boat.TurnDir(d.move);
        if (CubeTypeIndex == 2) {
            MessageSystem.I.BoatLevelBailing();
            boat.DecreaseWater(d.value);
            DarkTonic.MasterAudio.MasterAudio.PlaySound(WaterBailingGroup);
        }
        if (d.coin > 0)
            boat.AddCoins(d.coin);
    }
    public override void SelectionChanged(int CubeTypeIndex, int SelectedCount) { }
    #endregion
    #region Coroutines
    /// <summary>
    /// Handle the water level. Track the distance traveled
    /// Quest Messages and General Messages
    /// </summary>
    /// <returns></returns>
    public IEnumerator BoatSceneUpdate() {
        // The loop runs until the game is over.
        while (boat && Game.I.state < GameStates.GameOver) {
            // The fill rate curve is read at the elapsed fraction of mission time, scaled by frame
            // time; 30 s into a 60 s mission it reads the curve at 0.5.
            boat.FillWater(boat.Data.WaterFillRate.Evaluate(GetMissionTime() / boat.Data.MissionTime) * Time.deltaTime);

            if (fillMeter) {
                fillMeter.SetValue(boat.WaterLevel);
            }

            Vector3 pos = boat.transform.position;

            // A negative z counts as 0 and the value is floored, so z 12.7 gives 12.
            int currentTravDist = Mathf.FloorToInt(Mathf.Max(pos.z, 0));
            if (highestPoint < currentTravDist) {
                highestPoint = currentTravDist;
            }

            // Passing -1 makes GameOver count the medals passed as stars.
            if (1f < boat.WaterLevel) { GameOver(-1); }
            travDist = boat.transform.position.z;

            if (Game.I.GameMode == GAMEMODE.ARCADE) {
                // brokeRecord makes the personal record message show only once.
                if (!brokeRecord && record < travDist) {
                    brokeRecord = true;
                    MessageSystem.I.ShowPersonal();
                }
            }
            // Outside arcade mode SetRaceDistanceBar leaves the list empty; this adds one entry so
            // index 0 exists.
            if (distanceList.Count == 0)
                distanceList.Add(0f);

            // The player fraction is capped at 1 once the distance reaches the cap.
            if (travDist < RaceDistanceTrackerCap) {
                distanceList[playerIconIdx] = travDist / RaceDistanceTrackerCap;
            } else {
                distanceList[playerIconIdx] = 1;
            }
            Delegator.I.SetRaceDistanceValues(distanceList, false, playerIconIdx);

            if (boat != null) {
                // At most one medal is announced per frame, in increasing index order.
                if (nextHeightIndex < Data.MedalHeights.Length) {
                    if(travDist > Data.MedalHeights[nextHeightIndex]) {
                        if (MessageSystem.I) {
                            MessageSystem.I.ShowMedal(nextHeightIndex);
                        }
                        nextHeightIndex++;
                    }
                }
            }

            if (Game.I.GameMode == GAMEMODE.ARCADE) {
                // Here trueRecord is the last medal height, not the player's record.
                float trueRecord = Data.MedalHeights[Data.MedalHeights.Length - 1];
                if (trueRecord < currentTravDist) {
                    UpdateHeightList(highestPoint);
                }
            } else {
                // Runs only when the player index is above 0 and inside the list.
                if (0 < distanceList.Count && 0 < playerIconIdx && playerIconIdx < distanceList.Count) {
					distanceList[playerIconIdx] = Mathf.Clamp(travDist / RaceDistanceTrackerCap, 0, 1);
					if (travDist > RaceDistanceTrackerCap) {
						// Past the cap the first entry shrinks, so cap 500 at distance 600 gives
						// 0.833.
						distanceList[0] = RaceDistanceTrackerCap / travDist;
					}
                }
            }

            // Bounds keep their x and y but follow the boat's z so the boat cannot slip past their
            // ends.
            LeftBounds.transform.localPosition = new Vector3(LeftBounds.transform.localPosition.x, LeftBounds.transform.localPosition.y, boat.transform.localPosition.z);
            RightBounds.transform.localPosition = new Vector3(RightBounds.transform.localPosition.x, RightBounds.transform.localPosition.y, boat.transform.localPosition.z);

            timer += Time.deltaTime;
            yield return null;
        }
        // Once the loop ends, the UI shows the final travDist rather than the live boat position.
        updateDistanceUI(travDist);

    }
    #endregion

    /// <summary>
    /// Set the result data variable, then call the base GameOver.
    /// </summary>
    /// <param name="aStarsGained">The amount of stars that the player gets.</param>
    public override void GameOver(int aStarsGained = -1) {
        // endScore is what ChallengeOverRetrieveResult reports.
        endScore = travDist;
        starsGained = aStarsGained;
        // A negative argument means the stars are the number of medals passed.
        if (aStarsGained < 0)
            starsGained = nextHeightIndex;

        engineSoundOff();
        deathSound();
        MessageSystem.I.BoatLevelFinished();
		// Progress is saved with the distance floored to whole units.
		Delegator.I.TrySetProgress(Game.I.loadState, starsGained, Mathf.FloorToInt(travDist));
		// The reward is looked up at index starsGained - 1, and stars remaining is counted out of
		// 4.
		SceneBase.levelResult = new ResultHandler.BoatResultData(
			starsGained, //(Stars gained)
			boat.GetCoinsCollected(), //Amount of coins gained by boat
			DataMaster.I.Difficulties.GetReward(starsGained - 1), // Reward for the current difficulty and star amount 
			4 - starsGained, //Stars Remaining, Where unlucky, has maxstar = starsgained+unlucky
			0 < starsGained, // is Star Unlocked
			Mathf.FloorToInt(travDist), //Distance traveled
			CubesCounted, //Cubes collected
			Mathf.FloorToInt((CubesCounted) * RewardPerPickedCube) //The AI cubes reward amount.
			);
        boat.ShowGameOverEffects();
		QuestMessages.I.ToybotaSailed(Mathf.FloorToInt(travDist), SpawnedCoinsCount);
		// Sharing is offered only for three or more stars.
		ShareSpecialStage((starsGained >= 3));
		base.GameOver();
    }

    #region Share
    void ShareSpecialStage(bool aValue) {
        if (aValue) {
            ShareMessages.ShareSpecialStage(DataMaster.I.CurrentLevelType, starsGained, travDist);
        }
    }
    #endregion

    /// <summary>
    /// Update the camera position
    /// </summary>
    private void LateUpdate() {
		{
			if (!CamRoot) { } else {
				// The camera follows the boat's x and z, keeps its own height, and trails by
				// camOff.
				CamRoot.transform.position = new Vector3(boat.transform.position.x, CamRoot.transform.position.y, boat.transform.position.z - camOff);
			}

		}
    }
    /// <summary>
    /// Keep updating the distance indicators.
    /// </summary>
    /// <returns></returns>
    public IEnumerator DistanceTracker() {
        // Refreshes at HeightIndicatorUpdateInterval rather than every frame, and stops once the
        // game state reaches GameOver.
        while (Game.I.state < GameStates.GameOver) {

            updateDistanceUI();
            yield return new WaitForSeconds(HeightIndicatorUpdateInterval);
        }

    }
    private void updateDistanceUI() {
        if (boat) {
            // Feeds the boat's live z to DistanceMessageIndicator.
            DistanceMessageIndicator(boat.transform.position.z);
        }
        if (distMeter) {
            distMeter.UpdateText(boat.transform.position.z.ToString("0.0"));
        }
    }
    /// <summary>
    /// Updates the distance indicators with the given value. The last
    /// tracked distance is passed down from BoatSceneUpdate.
    /// </summary>
    /// <param name="val"></param>
    private void updateDistanceUI(float val) {
        // Same as the overload without a value, but uses the given distance so the final display
        // matches travDist.
        if (boat) {
            DistanceMessageIndicator(val);
        }
        if (distMeter) {
            distMeter.UpdateText(val.ToString("0.0"));
        }
    }

    #region Challenge
    /// <summary>
    /// Provides data for the challenge result
    /// </summary>
    /// <returns></returns>
    public override ChallengeResultData ChallengeOverRetrieveResult() {
        // Reports the distance saved by GameOver as the challenge score.
        return new ChallengeResultData(endScore);
    } 
    #endregion
}
