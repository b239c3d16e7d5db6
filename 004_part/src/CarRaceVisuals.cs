/*
 * Drives the on-screen side of a car race. InitRace copies the race's rival grid positions, starts
 * one spawn coroutine per enemy group, clears old hazard visuals, spawns the rival carriers and
 * the player's car, and turns on the mirror. Each frame while the race is on, Update eases every
 * rival toward this transform plus its lagged grid cell times RivalSpacing. It also eases the two
 * movement indicators toward targets that SetCarMovementIndicatorPosition computes. PlayerMovement
 * refreshes the lagged cells after MovementDelay, and CarRaceCleanup waits for the game state to
 * drop below MainMenu before destroying rival visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CarRaceVisuals : MonoBehaviour
{
    /// <summary>
    /// InitRace starts one checkSpawn coroutine for each group, keyed by its index in this array.
    /// </summary>
    public EnemyGroup[] Enemies;
    public GameObject RivalCarrierPrefab;
    /// <summary>
    /// Start overwrites this with the scene's VisualUnit; it converts grid units into world
    /// distance for rivals and indicators.
    /// </summary>
    [HideInInspector]
    public float RivalSpacing = 1.5f;
    /// <summary>
    /// x is the ease rate across (world x) and y the ease rate along (world z); hazards also
    /// receive x as their speed.
    /// </summary>
    public Vector2 SlideSpeed = new Vector2(2f, 4f);
    [HideInInspector]
    public float currentSpeed;
    public float RaceReferenceSpeed = 80f;
    public float RaceExtraKicker = 0.4f;
    public float TopSpeed = 1f;
    public Transform HazardsVisualSpawnPoint;
    public Transform HazardsVisualHangPoint;
    public Transform HazardsVisualEscapePoint;
    public Transform CarMovementIndicator;
    public Renderer CarMovementIndicatorRenderer;
    public Transform CarNoMovementIndicator;
    /// <summary>
    /// Fraction of RivalSpacing that the no-movement indicator shifts by when the player cannot
    /// gain a place.
    /// </summary>
    public float CarNoMovementIndicatorPositioning = 0.5f;
    public Renderer CarNoMovementIndicatorRenderer;
    /// <summary>
    /// An empty name means no pulse animation is played.
    /// </summary>
    public string PulseAnimationName = string.Empty;
    public Animation PulseAnimator;
    public Renderer CarMovementPositionIndicator;
    public float CarMovementIndicatorSpeed = 5f;
    public Camera RearViewMirrorCamera;
    /// <summary>
    /// Seconds between a player move and the rivals' targets catching up with the race's positions.
    /// </summary>
    public float MovementDelay = 0.7f;
    /// <summary>
    /// Multiplied by the move size to get the value passed to the camera shake.
    /// </summary>
    public float ShakeEffectTime = 0.09f;
    public float ShakeEffectMagnitude = 0.002f;
    /// <summary>
    /// Chosen cyclically, offset by the campaign level number, for the last NamedRivals.Length
    /// rivals.
    /// </summary>
    public Rival[] NamedRivals;
    public Rival[] RandomRivalNames;
    /// <summary>
    /// Used only for rival 0 when its car id is "RELIANT_ROBIN".
    /// </summary>
    public Rival LastRivalName;
    private Game g;
    private RaceScene race;
    private RaceLevelData raceData;
    private List<GameObject> rivalVisual;
    private bool isRaceOn;
    private bool isRaceEnded;
    /// <summary>
    /// Target for the movement indicator, stored as an offset from this transform when a
    /// LevelSpawner exists, otherwise as a world position.
    /// </summary>
    private Vector3 carMovDesPos = Vector3.zero;
    private Vector3 carMovOrgPos = Vector3.zero;
    private List<GameObject> hazVis;
    /// <summary>
    /// Counts pending CarRaceCleanup runs so overlapping calls do not each tear down the race.
    /// </summary>
    private int waitingforCleanUp;
    private GameObject goalObj;
    private int lastPlayerMove;
    /// <summary>
    /// Extra local x added to nogoOrgPos for the no-movement indicator's target.
    /// </summary>
    private float nogo;
    private float nogoOrgPos;
    /// <summary>
    /// Grid cells the rivals are drawn at; they trail race.rivalPosition by MovementDelay and are
    /// swapped in step with rivalVisual.
    /// </summary>
    private List<Vector2> rivalDelayedPosition = new List<Vector2>();
    private Vector3 arrPosFix = Vector3.zero;
    public float arrowFixFactor = 0.7f;
    public float distanceToGainBeforeShowArray = 2.5f;
    [NonSerialized]
    public static CarRaceVisuals I;

    public virtual void Awake()
    {
        // Without the prefab the instance is not registered and both visual lists stay null.
        if (RivalCarrierPrefab == null)
            Debug.LogError("RivalCarrierPrefab is null! Systems fail, people die.");
        else
        {
            I = this;
            rivalVisual = new List<GameObject>();
            hazVis = new List<GameObject>();
            LevelSpawner.Target = transform;
        }
    }

    public virtual void Start()
    {
        g = Game.I;
        if (CarMovementIndicator)
        {
            // With a LevelSpawner the offset from this transform is kept, because Update adds
            // transform.position back each frame.
            carMovOrgPos = (LevelSpawner.I != null ? CarMovementIndicator.position - transform.position : CarMovementIndicator.position);
            carMovDesPos = carMovOrgPos;
        }
        if (CarNoMovementIndicator)
            nogoOrgPos = (LevelSpawner.I != null ? CarNoMovementIndicator.position.x - transform.position.x : CarNoMovementIndicator.position.x);
        HideMirror();
        // The current scene is read as a RaceScene and its VisualUnit replaces the spacing.
        var scene = Delegator.I.CurrentScene as RaceScene;
        RivalSpacing = scene.VisualUnit;
    }

    public virtual void OnDestroy()
    {
        removeVisualElements();
    }

    public virtual void Update()
    {
        // Stays at its last value until InitRace has supplied a race.
        if (race != null)
            currentSpeed = race.GetVelocity();
        GameObject hv;
        float x;
        float z;
        float no;
        float on;
        // Casting the enum compares numeric values, so every state at or after MainMenu keeps the
        // visuals moving.
        if (isRaceOn && (int)g.state >= (int)GameStates.MainMenu)
        {
            var visuals = rivalVisual;
            for (int i = 0; i < visuals.Count; i++)
            {
                hv = visuals[i];
                // Lerping with deltaTime times a rate gives an exponential ease: at 60 fps with
                // SlideSpeed.x of 2, each frame closes about 3.3% of the remaining gap.
                x = Mathf.Lerp(hv.transform.position.x, transform.position.x + rivalDelayedPosition[i].x * RivalSpacing, Time.deltaTime * SlideSpeed.x);
                hv.transform.position = new Vector3(x, hv.transform.position.y, hv.transform.position.z);
                z = Mathf.Lerp(hv.transform.position.z, transform.position.z + rivalDelayedPosition[i].y * RivalSpacing, Time.deltaTime * SlideSpeed.y);
                hv.transform.position = new Vector3(hv.transform.position.x, hv.transform.position.y, z);
            }
            if (LevelSpawner.I != null)
            {
                if (CarMovementIndicator)
                    CarMovementIndicator.position = Vector3.Lerp(CarMovementIndicator.position, transform.position + (carMovDesPos.x <= 50 ? carMovDesPos : transform.right * 50 + transform.up * 0.02f), Time.deltaTime * CarMovementIndicatorSpeed);
                if (CarNoMovementIndicator)
                {
                    no = Mathf.Lerp(CarNoMovementIndicator.localPosition.x, nogoOrgPos + nogo, Time.deltaTime * CarMovementIndicatorSpeed);
                    CarNoMovementIndicator.localPosition = new Vector3(no, CarNoMovementIndicator.localPosition.y, CarNoMovementIndicator.localPosition.z);
                }
            }
            else
            {
                if (CarMovementIndicator)
                    CarMovementIndicator.position = Vector3.Lerp(CarMovementIndicator.position, carMovDesPos, Time.deltaTime * CarMovementIndicatorSpeed);
                if (CarNoMovementIndicator)
                {
                    on = Mathf.Lerp(CarNoMovementIndicator.localPosition.x, nogoOrgPos + nogo, Time.deltaTime * CarMovementIndicatorSpeed);
                    CarNoMovementIndicator.localPosition = new Vector3(on, CarNoMovementIndicator.localPosition.y, CarNoMovementIndicator.localPosition.z);
                }
            }
        }
    }

    /// <summary>
    /// Swaps in a different no-movement arrow at runtime; its resting x is taken from its local
    /// position.
    /// </summary>
    public virtual void RegisterArrow(Animation a, Renderer r, Transform t)
    {
        CarNoMovementIndicatorRenderer = r;
        PulseAnimator = a;
        CarNoMovementIndicator = t;
        nogoOrgPos = t.localPosition.x;
    }

    public virtual void InitRace(RaceScene rs)
    {
        race = rs;
        raceData = race.raceData;

        // rivalDelayedPosition must hold an entry for each rival index before rivals spawn,
        // because Update reads it by the same index as rivalVisual.
        int i = 0;
        i = 0;
        while (i < race.rivalPosition.Count)
        {
            rivalDelayedPosition.Add(race.rivalPosition[i]);
            i++;
        }
        i = 0;
        while (i < Enemies.Length)
        {
            StartCoroutine(checkSpawn(i));
            i++;
        }
        i = 0;
        // Hazard visuals from an earlier race are destroyed before the new one starts.
        while (i < hazVis.Count)
        {
            Destroy(hazVis[i]);
            i++;
        }
        hazVis.Clear();
        spawnRivals();
        isRaceOn = true;
        if (RearViewMirrorCamera)
            RearViewMirrorCamera.gameObject.SetActive(true);
        var selectedCarContainer = Delegator.I.TryGetCarContainer();
        // The player's car is spawned at this transform's pose from the selected car id; no
        // reference to it is kept.
        var playerPrefab = Instantiate(selectedCarContainer.GetPlayerPrefab(DataMaster.I.CurrentPlayer.SelectedCarID), transform.position, transform.rotation) as GameObject;
        // DontRequireReceiver makes these messages no-ops on a prefab with no matching handler.
        playerPrefab.SendMessage("SetBonnetMaterial", selectedCarContainer.GetPlayerMaterial(DataMaster.I.CurrentPlayer.SelectedCarID), SendMessageOptions.DontRequireReceiver);
        playerPrefab.SendMessage("SetBonnetPosition", transform, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Waits one frame, then asks every hazard visual to remove itself with an argument of 1.5; the
    /// list itself is left intact here.
    /// </summary>
    public virtual IEnumerator CarRaceOver(int stars)
    {
        yield return null;
        var hazards = hazVis;
        for (var i = hazards.Count - 1; i >= 0; i--)
            hazards[i].SendMessage("RemoveSelf", 1.5f, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Spawns the trick effect at rival dtd.index's pose and parents it so it follows that rival.
    /// </summary>
    public virtual void ShowDirtyTrickEffect(DirtyTrickData dtd)
    {
        if (dtd.ObjRef != null)
        {
            var e = Instantiate(dtd.ObjRef, rivalVisual[dtd.index].transform.position, rivalVisual[dtd.index].transform.rotation) as GameObject;
            if (e)
                e.transform.parent = rivalVisual[dtd.index].transform;
        }
    }

    /// <summary>
    /// Instantiating with worldPositionStays false places the effect by its prefab local transform
    /// relative to the rival.
    /// </summary>
    public virtual void SpawnEffect(DirtyTrickData dtd)
    {
        var t = rivalVisual[dtd.index].transform;
        var e = Instantiate(dtd.ObjRef, t, false) as GameObject;
        if (LevelSpawner.I != null)
        e.transform.parent = t;

    }

    /// <summary>
    /// Marks the race ended, hides the mirror and zeroes the speed readout and both meters.
    /// </summary>
    private void ArrivedToGoal()
    {
        isRaceEnded = true;
        HideMirror();
        Delegator.I.SetSpeedNumber(0, true);
        Delegator.I.MeterValueChange(0, 0.0f);
        Delegator.I.MeterPreviewValueChange(0, 0.0f);
    }

    public virtual IEnumerator CarRaceCleanup()
    {
        // A second call while the first is waiting exits at once because the counter is already
        // positive.
        if (waitingforCleanUp > 0)
            yield break;
        waitingforCleanUp++;
        // Polls each frame until the game state falls below MainMenu.
        while ((int)g.state >= (int)GameStates.MainMenu)
            yield return null;
        if (waitingforCleanUp > 1)
            yield break;
        // Clearing isRaceOn halts Update's movement and ends every checkSpawn loop.
        isRaceOn = false;
        waitingforCleanUp--;
        removeVisualElements();
    }

    public virtual void HideMirror()
    {
        if (RearViewMirrorCamera)
            RearViewMirrorCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Destroys rivals and the goal object and hides the mirror; hazard visuals are left alone.
    /// </summary>
    private void removeVisualElements()
    {
        foreach (GameObject r in rivalVisual)
            Destroy(r);
        rivalVisual.Clear();
        HideMirror();
        if (goalObj != null)
            Destroy(goalObj);
    }

    public virtual void spawnRivals()
    {
        int i = 0;
        var selectedCarContainer = Delegator.I.TryGetCarContainer();
        if (selectedCarContainer)
        {
            List<Rival> randomNames = new List<Rival>();
            i = 0;
            while (i < RandomRivalNames.Length)
            {
                randomNames.Add(RandomRivalNames[i]);
                i++;
            }
            // Counts down from DifficultyRivalCount, so at rival i it equals DifficultyRivalCount
            // - 1 - i.
            var realNameCount = race.DifficultyRivalCount;
            // The level number modulo the named list length rotates which named rival lands where
            // from level to level.
            var campNode = DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber % NamedRivals.Length;
            i = 0;
            while (i < race.DifficultyRivalCount)
            {
                realNameCount--;
                GameObject r = null;
                r = Instantiate(RivalCarrierPrefab, transform.position, transform.rotation) as GameObject;
                if (r)
                {
                    // Offsets the carrier by its grid cell times RivalSpacing in x and z, then
                    // parents it so it moves with this transform.
                    r.transform.position = new Vector3(r.transform.position.x + race.rivalPosition[i].x * RivalSpacing, r.transform.position.y, r.transform.position.z + race.rivalPosition[i].y * RivalSpacing);
                    r.transform.parent = transform;
                    rivalVisual.Add(r);
                    // Car ids are read in reverse order, with index DifficultyRivalCount - 1 - i;
                    // a missing entry falls back to the id "derp".
                    string s = race.DifficultyRivalCount - 1 - i >= raceData.RivalCount.Count ? "derp" : raceData.RivalCount[race.DifficultyRivalCount - 1 - i];
                    r.SendMessage("SpawnVisualCar", selectedCarContainer.GetRivalPrefab(s));
                    // With 5 rivals, 3 named ones and level 7 (offset 1), rivals 2, 3 and 4 get
                    // named entries 0, 2 and 1.
                    if (i >= race.DifficultyRivalCount - NamedRivals.Length)
                    {
                        if (NamedRivals[(realNameCount + campNode) % NamedRivals.Length].plate != null)
                            r.SendMessage("SetLisencePlate", NamedRivals[(realNameCount + campNode) % NamedRivals.Length].plate);
                        r.SendMessage("SetName", NamedRivals[(realNameCount + campNode) % NamedRivals.Length].name);
                    }
                    else if (!(i == 0) || (i == 0 && !s.Equals("RELIANT_ROBIN")))
                    {
                        if (randomNames.Count > 0)
                        {
                            // Draws without replacement, so each random name is used once; once
                            // the pool is empty the name becomes the place number
                            // DifficultyRivalCount - i.
                            int rindex = UnityEngine.Random.Range(0, randomNames.Count);
                            if (randomNames[rindex].plate != null)
                                r.SendMessage("SetLisencePlate", randomNames[rindex].plate);
                            r.SendMessage("SetName", string.Empty + randomNames[rindex].name);
                            randomNames.RemoveAt(rindex);
                        }
                        else
                            r.SendMessage("SetName", string.Empty + (race.DifficultyRivalCount - i));
                    }
                    else
                    {
                        if (LastRivalName.plate != null)
                            r.SendMessage("SetLisencePlate", LastRivalName.plate);
                        r.SendMessage("SetName", string.Empty + LastRivalName.name);
                    }
                }
                i++;
            }
        }
    }

    /// <summary>
    /// Swaps both the carriers and their lagged cells at indices a and b, so neither car jumps on
    /// screen. Each name is then reset to the place number at its new index; with 5 rivals, index 1
    /// shows 4.
    /// </summary>
    public virtual void SwapPositions(Vector2 rivals)
    {
        int a = Mathf.RoundToInt(rivals.x);
        int b = Mathf.RoundToInt(rivals.y);
        GameObject aa = rivalVisual[a];
        rivalVisual[a] = rivalVisual[b];
        rivalVisual[b] = aa;
        rivalVisual[a].SendMessage("SetName", string.Empty + (race.DifficultyRivalCount - a));
        rivalVisual[b].SendMessage("SetName", string.Empty + (race.DifficultyRivalCount - b));
        Vector2 rp = rivalDelayedPosition[a];
        rivalDelayedPosition[a] = rivalDelayedPosition[b];
        rivalDelayedPosition[b] = rp;
    }

    private void delayedMovement()
    {
        StartCoroutine(delayedMovement(MovementDelay));
    }

    private IEnumerator delayedMovement(float delay)
    {
        yield return new WaitForSeconds(delay);
        // After the wait the race's current cells become the targets Update eases toward.
        for (int i = 0; i < race.rivalPosition.Count; i++)
            rivalDelayedPosition[i] = race.rivalPosition[i];
    }

    /// <summary>
    /// A non-negative index lights that rival's blocker indicator; any negative value turns it off
    /// on every rival.
    /// </summary>
    public virtual void ShowBlocking(int i)
    {
        if (i >= 0)
            rivalVisual[i].SendMessage("ShowBlockerIndicatorObject", true);
        else
        {
            for (int j = 0; j < rivalVisual.Count; j++)
                rivalVisual[j].SendMessage("ShowBlockerIndicatorObject", false);
        }
    }

    public virtual void PlayerMovement(int playerMove)
    {
        lastPlayerMove = playerMove;
        // The shake scales with the move: a move of 2 gives 2 × 0.09 = 0.18.
        Delegator.I.TryShakeSceneCamera(playerMove * ShakeEffectTime);
        delayedMovement();
    }

    public virtual void AddHazardVisual(GameObject hazardPrefab)
    {
        // Only spawns when the prefab and all three route points are set; the hazard gets its
        // index in hazVis.
        if (hazardPrefab && HazardsVisualSpawnPoint && HazardsVisualHangPoint && HazardsVisualEscapePoint)
        {
            GameObject hh = Instantiate(hazardPrefab, HazardsVisualSpawnPoint.position, HazardsVisualSpawnPoint.rotation) as GameObject;
            hazVis.Add(hh);
            CarRaceHazardVisual cr = (CarRaceHazardVisual)hh.GetComponent<CarRaceHazardVisual>();
            cr.Init(HazardsVisualHangPoint.position, HazardsVisualEscapePoint.position, SlideSpeed.x, hazVis.Count - 1);
        }
    }

    /// <summary>
    /// Removes the most recently added hazard visual, if any.
    /// </summary>
    public virtual void HazardLeaving()
    {
        int i = hazVis.Count - 1;
        if (i != -1)
        {
            hazVis[i].SendMessage("RemoveSelf", 1.5f, SendMessageOptions.DontRequireReceiver);
            hazVis.RemoveAt(i);
        }
    }

    public virtual void SetCarMovementIndicatorPosition(int i)
    {
        if (!CarMovementIndicator || race == null) return;
        int pos = 4;
        try
        {
            // Converts the race place into a rival index; if reading the place throws, 4 is used.
            pos = (race.DifficultyRivalCount+1) - race.GetPosition();
        }
        catch (Exception)
        {
            pos = 4;
        }
        float cal = 0;
        // Clamped to the last rival index.
        if (pos >= race.DifficultyRivalCount)
            pos = race.DifficultyRivalCount - 1;
        if (pos >= 0)
        {
            // If the target rival's next move is below one spacing, the indicator aims at the next
            // rival.
            if (pos < race.DifficultyRivalCount - 1 && !(race.rivalNextMove[pos] >= RivalSpacing))
                pos++;
            nogo = 0;
            // With i = 6, a next move of 3 and the default 2.5, cal is 0.5; an unclear race forces
            // it to 0.
            cal = i - (race.rivalNextMove[pos])-distanceToGainBeforeShowArray;

            if (!race.isClear())
                cal = 0;
            if (cal > 0)
            {
                // This reduces to RivalSpacing × (i − next move); with spacing 1.5 in the example
                // above, the arrow sits 4.5 units from rest.
                carMovDesPos.x = (carMovOrgPos.x) + RivalSpacing*(cal+distanceToGainBeforeShowArray);
                if(CarMovementIndicatorRenderer)
                    CarMovementIndicatorRenderer.enabled = true;
                if (CarNoMovementIndicatorRenderer)
                {
                    CarNoMovementIndicatorRenderer.enabled = false;
                    nogo = RivalSpacing;
                }
            }
        else
        {
            if (CarNoMovementIndicator && i > 0)
            {
                nogo = RivalSpacing*CarNoMovementIndicatorPositioning;
                if (PulseAnimationName != string.Empty && PulseAnimator)
                    PulseAnimator.Play(PulseAnimationName);
            }

            // Scales i by the rival's next move, dividing by 1 when that move is zero.
            if (race.rivalNextMove[pos] != 0)
                carMovDesPos.x = (carMovOrgPos.x) + ((i * 1.0f) / race.rivalNextMove[pos]) * RivalSpacing;
            else
                carMovDesPos.x = (carMovOrgPos.x) + ((i * 1.0f) / 1.0f) * RivalSpacing;

            if (CarNoMovementIndicatorRenderer)
            {
                CarNoMovementIndicatorRenderer.enabled = true;
                // When the no-movement renderer exists, the target is pinned at half a spacing
                // instead.
                carMovDesPos.x = carMovOrgPos.x + RivalSpacing / 2.0f;
            }
            if (CarMovementIndicatorRenderer)
                CarMovementIndicatorRenderer.enabled = false;
        }
        }

        // No pending move always returns the arrow to rest.
        if (i == 0)
            carMovDesPos.x = (carMovOrgPos.x);

        // The position indicator shows only when cal is positive.
        if (CarMovementPositionIndicator)
            if (cal > 0)
                CarMovementPositionIndicator.enabled = true;
            else
                CarMovementPositionIndicator.enabled = false;
    }

    private IEnumerator checkSpawn(int i)
    {
        // The coroutine does nothing when a LevelSpawner exists, no prefabs are set, there is no
        // start point, or the interval is not positive.
        if (LevelSpawner.I != null)
            yield break;
        if (Enemies[i].EnemyPrefabs.Length == 0 || Enemies[i].StartPosition == null || Enemies[i].FuzzySpawnInterval <= 0)
            yield break;
        // Pre-spawns two enemies warped ahead by (speed + interval) and by twice that, so the road
        // is not empty at the start.
        GameObject exactCopyTMP = Instantiate(Enemies[i].EnemyPrefabs[UnityEngine.Random.Range(0, Enemies[i].EnemyPrefabs.Length)], Enemies[i].StartPosition.position, Enemies[i].StartPosition.rotation) as GameObject;
        if (exactCopyTMP)
        {
            (exactCopyTMP.GetComponent("Enemy") as Enemy).InitAndWarp(Enemies[i].GroupSpeed, Enemies[i].GroupVanishDistance, (Enemies[i].GroupSpeed + Enemies[i].FuzzySpawnInterval), transform.position);
            exactCopyTMP.transform.parent = gameObject.transform;
        }
        exactCopyTMP = Instantiate(Enemies[i].EnemyPrefabs[UnityEngine.Random.Range(0, Enemies[i].EnemyPrefabs.Length)], Enemies[i].StartPosition.position, Enemies[i].StartPosition.rotation) as GameObject;
        if (exactCopyTMP)
        {
            (exactCopyTMP.GetComponent("Enemy") as Enemy).InitAndWarp(Enemies[i].GroupSpeed, Enemies[i].GroupVanishDistance, (Enemies[i].GroupSpeed + Enemies[i].FuzzySpawnInterval)*2, transform.position);
            exactCopyTMP.transform.parent = gameObject.transform;
        }
        // Waits in 0.1-second steps until g.gogo is set.
        while (!g.gogo)
            yield return new WaitForSeconds(0.1f);

        // The next spawn falls within ±25% of the interval; an interval of 4 gives 3 to 5 seconds.
        float delay = Time.time + UnityEngine.Random.Range(Enemies[i].FuzzySpawnInterval - (Enemies[i].FuzzySpawnInterval / 4), Enemies[i].FuzzySpawnInterval +(Enemies[i].FuzzySpawnInterval / 4));
        GameObject exactCopy = null;
        while (isRaceOn)
        {
            bool notflock = true;
            if (exactCopy)
                notflock = Vector3.Distance(exactCopy.transform.position, Enemies[i].StartPosition.position) > Enemies[i].GroupSpeed * (Enemies[i].FuzzySpawnInterval*0.66f);
            if (Time.time > delay && notflock)
            {
                exactCopy = Instantiate(Enemies[i].EnemyPrefabs[UnityEngine.Random.Range(0, Enemies[i].EnemyPrefabs.Length)], Enemies[i].StartPosition.position, Enemies[i].StartPosition.rotation) as GameObject;
                if (exactCopy)
                    (exactCopy.GetComponent("Enemy") as Enemy).Init(Enemies[i].GroupSpeed, Enemies[i].GroupVanishDistance, transform.position);
                delay = Time.time + UnityEngine.Random.Range(Enemies[i].FuzzySpawnInterval - (Enemies[i].FuzzySpawnInterval / 4), Enemies[i].FuzzySpawnInterval + (Enemies[i].FuzzySpawnInterval / 4));
                exactCopy.transform.parent = gameObject.transform;
            }
            // Polls at 1/30 of the interval, so an interval of 4 gives checks about every 0.13
            // seconds.
            yield return new WaitForSeconds(Enemies[i].FuzzySpawnInterval / 30);
        }
    }
}
