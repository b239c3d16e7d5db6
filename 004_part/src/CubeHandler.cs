/*
 * Runs a falling-cube board. It builds a grid of cube objects from level data into the flat list
 * cl, turns mouse presses and drags into a chain of adjacent same-tag cubes, and on release
 * destroys the chain and tells the cubes around it. Refill starts when moveAndCreateMore is called
 * through Delegator.CreateMoreCubes: after a short delay it queues enough prefabs, then
 * checkForMove shifts cubes into empty slots below or diagonally and spawns new ones above the top
 * row. doMovementCycle animates the cubes in transit frame by frame and calls checkForMove again
 * once they land, repeating until nothing moves; if Helpers.DeadlockCheck then reports a deadlock,
 * the board is rebuilt. The methods share cl, the selection sel, the locked colour currentTag and
 * the two cube sources qBag and b, and other components reach this class through Delegator
 * callbacks, most of which are reset in OnDestroy.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class CubeHandler : MonoBehaviour
{
    /// <summary>
    /// Starting dimensions only; InitGame overwrites both from the scene's level data or, without
    /// it, from the Level object.
    /// </summary>
    int GridX = 6;
    int GridY = 7;
    /// <summary>
    /// World y of the spawn row that sits one row above the top board row. InitGame sets it to
    /// DefaultTopRowPos plus one for each row beyond five, e.g. GridY 7 gives 3.5 + 2 = 5.5.
    /// </summary>
    [HideInInspector]
    public float TopRowPos = 2.5f;
    public float DefaultTopRowPos = 3.5f;

    public GameObject BlockerObject;
    /// <summary>
    /// updateLine only draws when this array has exactly two entries: index 0 for short chains and
    /// index 1 once the chain reaches the scene's line-width change length.
    /// </summary>
    public LRenderer[] LineObject;

    //------------

    public float Gravity = 2.0f;

    public GameObject HighlightObject;
    /// <summary>
    /// Added to a selected cube's z when a highlight copy is placed over it.
    /// </summary>
    public float HighlightZ = -0.52f;


    public GameObject TempBlockerObject;
    /// <summary>
    /// Added to the blocked cube's z when the temporary blocker overlay is shown.
    /// </summary>
    public float TempBlockerPositionZ = -0.6f;


    public GameObject TG_CoinPrefab;
    /// <summary>
    /// When false, ReplaceWithCoinCubes does nothing.
    /// </summary>
    public bool ReplacePowerupsWithCoins = true;


    /// <summary>
    /// Delay before a deadlocked board is cleared when Game.I.gogo is set, so the deadlock message
    /// can be shown first.
    /// </summary>
    public float WaitTimeBeforeClearingDeadlock = 1.5f;
    public float DefaultWaitBeforeMovement = 0.5f;

    /// <summary>
    /// Time after picktime that delayedMoveAndCreateMore waits before refilling; reset to the
    /// default on each pick and on each takeover removal.
    /// </summary>
    [HideInInspector]
    public float waitBeforeMovement = 0.5f; //chill for a bit when player is chosing cubes


    Game g; //we need the level data
    GameDataHack gd;//for material access
    /// <summary>
    /// Board slots in row-major order: index i is column i % GridX and row i / GridX, with row 0 at
    /// the bottom. Null means an empty slot. E.g. with GridX 6, index 14 is column 2, row 2, the
    /// slot below it is 8 and the slot above it is 20.
    /// </summary>
    List<GameObject> cl; //our cube field
    /// <summary>
    /// The chain in pick order; the last entry is the drag tip that adjacency is measured from, and
    /// removals always take the last entry.
    /// </summary>
    List<GameObject> sel;//selection
    /// <summary>
    /// Cubes currently animating toward their slot; Update ignores clicks on them.
    /// </summary>
    List<GameObject> transit;
    List<GameObject> hints;
    /// <summary>
    /// Local x,y of every slot, followed by the spawn row above the board, filled in by InitGame.
    /// </summary>
    Vector2[] grid;
    RaycastHit hit;
    Ray ray;
    /// <summary>
    /// The tag the current chain is locked to; empty means no colour is chosen yet. It is only
    /// changed through setGrey.
    /// </summary>
    string currentTag = string.Empty;
    List<GameObject> hl; //for the highlight things
    /// <summary>
    /// Weighted random source of basic cube prefabs, refilled by createBoard.
    /// </summary>
    RandomGameObjectBag b;
    /// <summary>
    /// One-time queue of prefabs or objects that createCube uses before drawing from b.
    /// </summary>
    RandomGameObjectBag qBag;
    Vector3 scale;
    /// <summary>
    /// Holds the real tag of the temporarily blocked cube; non-empty means the temporary blocker is
    /// active.
    /// </summary>
    string prevTag = string.Empty;

    GameObject tmpBlocked;
    /// <summary>
    /// Successful picks since InitGame, passed to the tutorial after each pick.
    /// </summary>
    int picks = 0;
    int attNumber = -1;


    /// <summary>
    /// Remembers the last collider under the pointer, so the denied sound plays once on entering a
    /// blocker rather than every frame.
    /// </summary>
    Collider latestCollider = null;

    bool isNormalSel = false;
    float picktime;


    //cube pops and hazards neighbour count
    [HideInInspector]
    public List<GameObject> hazardCubes;

    [NonSerialized]
    public static CubeHandler inst;

    /// <summary>
    /// Whether the last selectionChange added or removed a cube; checkPos forwards it to cubes
    /// reached by a bomb probe.
    /// </summary>
    bool seladdition = false;

    /// <summary>
    /// Lets Update ungrey the board once, on the first frame the player may pick after InitGame.
    /// </summary>
    bool started = false;

    /// <summary>
    /// Old cubes moved off-board by clearDeadLock, kept until the refill has settled.
    /// </summary>
    List<GameObject> deadlockList;






    /// <summary>
    /// Keeps the first instance in inst; any later instance logs an error and removes its own
    /// component. These two Delegator hooks are set here and the rest in internalInit.
    /// </summary>
    public virtual void Awake()
    {
        if (!inst) inst = this;
        else
        {
            Debug.LogError("CubeHnadler.js in " + gameObject.name + " sends message 'K THX BYE!'");
            Destroy(this);
        }

        hazardCubes = new List<GameObject>();
        deadlockList = new List<GameObject>();

        Delegator.I.OnSettingAllowedOrb = OnSettingAllowedOrb;
        Delegator.I.OnSetGrey = SetGrey;

        

    }

    /// <summary>
    /// Runs the one-time setup; it does nothing if InitGame already ran it.
    /// </summary>
    public virtual void Start()
    {
        internalInit();
    }


    //Used to remove delegates. If not done memory leaks etc problems.
    public virtual void OnDestroy()
    {
        Delegator.I.InitGameCubes = null;
        Delegator.I.OnSetHighlight = null;
        Delegator.I.OnShowOrHideCubeEmitters = null;
        Delegator.I.OnTopGearStateChange = null;
        Delegator.I.CreateMoreCubes = null;
        Delegator.I.OnCubeAdd = null;
        Delegator.I.OnAddCubeOnRandomSpot = null;
        Delegator.I.OnAddCoinsOnRandomSpot = null;
        Delegator.I.OnAddCoinCube = null;
        Delegator.I.ReplaceWithCoinCubes = null;
        Delegator.I.RemoveCoinCubes = null;
        Delegator.I.OnRemoveOvertakeCube = null;
        Delegator.I.OnSettingAllowedOrb = null;
        
    }

    /// <summary>
    /// Runs only while g is unset. g is assigned before InitGame is called at the end, so the
    /// internalInit call at the start of InitGame returns at once instead of recursing.
    /// </summary>
    void internalInit()
    {
        if (!g)
        {
            g = Game.I;
            gd = GameDataHack.inst;

            // Holds 156 positions; InitGame writes GridX * GridY * 2 entries, so boards are
            // limited to 78 cells (e.g. 6 x 7 uses 84 entries).
            grid = new Vector2[156];

            waitBeforeMovement = DefaultWaitBeforeMovement;

            transit = new List<GameObject>();
            // Capacity includes one extra row, the spawn row.
            cl = new List<GameObject>(GridX * (GridY + 1));

            sel = new List<GameObject>();
            hl = new List<GameObject>();

            b = new RandomGameObjectBag();
            qBag = new RandomGameObjectBag();
            hints = new List<GameObject>();

            if (!BlockerObject)
                print("BlockerObject is not set in CubeHandler. Trouble is expected.");


            //all the self-listeners have to be in here
            Delegator.I.OnShowOrHideCubeEmitters = pauseChanged;
            Delegator.I.InitGameCubes = InitGame;
            Delegator.I.OnSetHighlight = highlight;
            Delegator.I.OnTopGearStateChange = TopGearStateChanged;
            Delegator.I.CreateMoreCubes = moveAndCreateMore;
            Delegator.I.OnCubeAdd = AddOneTimeCube;
            Delegator.I.OnAddCubeOnRandomSpot = OnAddCubeOnRandomSpot;
            Delegator.I.OnAddCoinsOnRandomSpot = OnAddCoinsOnRandomSpot;
            Delegator.I.OnAddCoinCube = AddCoinCube;
            Delegator.I.ReplaceWithCoinCubes = ReplaceWithCoinCubes;
            Delegator.I.RemoveCoinCubes = RemoveCoinCubes;
            Delegator.I.OnRemoveOvertakeCube = RemoveOvertakeCube;

            // Builds the first board right after all hooks are in place.
            InitGame();
        }
    }

    //particles etc from the cubes
    public virtual void pauseChanged(bool b)
    {
        gameObject.BroadcastMessage("gamePauseChanged", b, SendMessageOptions.DontRequireReceiver);
        if (b)
            LineObject[1].RemoveParticles();
    }
    


    /// <summary>
    /// Handles all pointer input each frame while the game is not paused. Press starts a chain,
    /// drag extends or shortens it, and release either commits the chain or cancels it.
    /// </summary>
    public virtual void Update()
    {
        if (g.paused)
            return;

        //to prevent sudden clicks
        if(!started && g.playerCanPick)
        {
            // After waitForGrey greys the board and blocks picking, this ungreys it once picking
            // becomes allowed again.
            started = true;
            setGrey (String.Empty, false);
        }

        // Input is handled only while playing, while picking is allowed, and while neither the
        // tutorial nor the scene blocks it.
        if (g.state >= GameStates.Init && g.state == GameStates.Playing && g.playerCanPick &&
            !TutorialManager.I.TutorialIsBlocking &&
            Delegator.I.CurrentScene.IsAllowedToPickOrbs)
        {
            if (g.state == GameStates.Playing)
            {
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                // Casts up to 30 units against every layer except DataMaster's ignore layers.
                if (Physics.Raycast(ray, out hit, 30, ~DataMaster.I.IgnoreLayers.value))
                {
                    GameObject go = hit.collider.gameObject;

                    //To support collider in its own object as well as parent's collider
                    if (go.transform.parent != null &&
                        go.tag == go.transform.parent.gameObject.tag)
                        go = go.transform.parent.gameObject;

                    // A press starts a chain only when no colour is locked yet.
                    if (Input.GetMouseButtonDown(0) && currentTag == String.Empty)
                    {
                        if (transit.IndexOf(go) == -1)
                        {
                            // Only pickable cubes that the tutorial allows can start a chain.
                            if (go.tag != "Untagged" &&
                                go.tag != "Blocker" &&
                                go.tag != "MovingBlocker" &&
                                go.tag != "Wall" &&
                                go.tag != "CancelArea" &&
                                TutorialManager.I.IsTouchAllowed(go))
                            {
                                // A normal cube locks its tag as the chain colour and greys the
                                // others. stig, Bomb and Coin join without locking a colour, so
                                // the next normal cube decides it.
                                if (go.tag != "stig" && go.tag != "Bomb" && go.tag != "Coin")
                                    setGrey(go.tag, true);

                                selectionChange(true, go);
                                updateLine(false);
                            }

                            // Pressing on a blocker or wall only plays the denied sound, once per
                            // collider.
                            if (go.tag == "Blocker" || go.tag == "Wall" || go.tag == "MovingBlocker")
                                if (hit.collider != latestCollider)
                                    Delegator.I.CurrentScene.PlayOrbDeniedAudio();

                            latestCollider = hit.collider;
                        }
                    }
                    else if (Input.GetMouseButton(0))
                    {
                        // While dragging, cubes still falling are ignored.
                        if (transit.IndexOf(go) == -1)
                        {
                            // Dragging onto the cancel area drops the whole chain.
                            if (go.tag == "CancelArea" && sel.Count > 0)
                            {
                                cancelSelection();
                                clearSelectionandHazards(false);
                                Delegator.I.CurrentScene.PlayOrbDeniedAudio();
                            }
                            else
                            {
                                // A normal cube reached while no colour is locked sets the colour,
                                // e.g. after a chain was started on a stig or Coin.
                                if (go.tag != "Untagged" &&
                                    currentTag == String.Empty &&
                                    go.tag != "stig" &&
                                    go.tag != "Bomb" &&
                                    go.tag != "Blocker" &&
                                    go.tag != "Wall" &&
                                    go.tag != "Coin" &&
                                    go.tag != "CancelArea" &&
                                    go.tag != "MovingBlocker")
                                {
                                    // The first cube needs tutorial permission; later ones must be
                                    // within 1.5 units of the tip. Slot spacing is 1, so a
                                    // diagonal neighbour (about 1.41) counts but a cube two slots
                                    // away (2.0) does not.
                                    if ((sel.Count == 0 && TutorialManager.I.IsTouchAllowed(go)) ||
                                        (sel.Count > 0 && Vector3.Distance(hit.collider.transform.position, sel[sel.Count - 1].transform.position) < 1.5f))
                                    {
                                        setGrey(go.tag, true);
                                        selectionChange(true, go);
                                        updateLine(true);
                                    }
                                }
                                else if (go.tag == currentTag ||
                                    go.tag == "stig" ||
                                    go.tag == "Bomb" ||
                                    go.tag == "Coin")
                                {
                                    // A cube of the locked colour, or a stig, Bomb or Coin, is
                                    // appended if it is not in the chain yet.
                                    if (sel.IndexOf(go) == -1)
                                    {
                                        // A chain cannot start on a Bomb.
                                        if (sel.Count == 0 && go.tag == "Bomb")
                                            return;

                                        if ((sel.Count == 0 && TutorialManager.I.IsTouchAllowed(go)) ||
                                            (sel.Count > 0 && Vector3.Distance(hit.collider.transform.position, sel[sel.Count - 1].transform.position) < 1.5f))
                                        {
                                            selectionChange(true, go);
                                            updateLine(true);
                                        }
                                    }
                                    else if (Vector3.Distance(hit.collider.transform.position, sel[sel.Count - 1].transform.position) < 1.5f && sel.Count > 1)
                                    {
                                        // Moving back onto the second-to-last cube removes the
                                        // tip, which lets the player undo the chain one step at a
                                        // time.
                                        if (go == sel[sel.Count - 2])
                                        {
                                            selectionChange(false, sel[sel.Count - 1]);
                                            updateLine(true);

                                            // If only a special cube remains, the colour lock is
                                            // released so any colour can follow.
                                            if (sel.Count == 1)
                                            {
                                                if (sel[0].tag == "stig" || sel[0].tag == "Bomb" || sel[0].tag == "Coin")
                                                    setGrey(String.Empty, false);
                                            }
                                        }
                                    }
                                }

                                if (go.tag == "MovingBlocker" || go.tag == "Blocker" || go.tag == "Wall")
                                    if (hit.collider != latestCollider)
                                        Delegator.I.CurrentScene.PlayOrbDeniedAudio();

                                latestCollider = hit.collider;

                            }
                        }
                    }
                }

                // On release, the chain is committed only if a colour is locked and its length
                // meets both the level's and the tutorial's minimum.
                if (Input.GetMouseButtonUp(0))
                {
                    bool clear = true;

                    int cubeType = findCubeType(currentTag);

                    // findCubeType just above and ct below compute the same value.
                    if (currentTag != String.Empty &&
                        sel.Count >= ((Level)g.lvl).MinSelectionCount &&
                        sel.Count >= TutorialManager.I.MinSelectionCount)
                    {
                        g.SetGo(true);
                        picks++;
                        clear = false;

                        
                        // Restarts the refill delay from this pick.
                        waitBeforeMovement = DefaultWaitBeforeMovement;
                        picktime = Time.time;

                        int ct = findCubeType(currentTag);
                        int c = sel.Count;
                        foreach (GameObject casa in sel)
                        {
                            // Each chain cube tells its up, down, left and right neighbours it
                            // popped. The row and column checks stop wrap-around: with GridX 6,
                            // index 6 is column 0, so index 5 at the end of the row below is not
                            // treated as its left neighbour. Neighbours already cleared earlier in
                            // this loop are skipped by the null checks.
                            int index = cl.IndexOf(casa);
                            if (index != -1)
                            {
                                //sending neighbourpops
                                if (index - GridX >= 0 && cl[index - GridX] != null)
                                    cl[index - GridX].SendMessage("NeighbourPop", SendMessageOptions.DontRequireReceiver);

                                if (index + GridX < GridX * GridY && cl[index + GridX] != null)
                                    cl[index + GridX].SendMessage("NeighbourPop", SendMessageOptions.DontRequireReceiver);

                                if (index % GridX > 0 && cl[index - 1] != null)
                                    cl[index - 1].SendMessage("NeighbourPop", SendMessageOptions.DontRequireReceiver);

                                if (index % GridX < GridX - 1 && cl[index + 1] != null)
                                    cl[index + 1].SendMessage("NeighbourPop", SendMessageOptions.DontRequireReceiver);

                                if (cl[index].tag == "Bomb")
                                    cl[index].SendMessage("ExplodeBomb", index, SendMessageOptions.DontRequireReceiver);

                                // The slot is cleared before the cube destroys itself, so the
                                // refill sees it empty.
                                cl[index] = null;
                            }

                            // DestroySelf gets the type index plus one, so an unknown tag (ct -1)
                            // passes 0, the same value bomb wipes pass.
                            if (casa != null)
                                casa.SendMessage("DestroySelf", (ct + 1), SendMessageOptions.DontRequireReceiver);
                        }

                        TutorialManager.I.CloseTutorialBubble(false, false);

                        // Score handling and pick notifications run only for tags found in the
                        // level's cube type list.
                        if (ct > -1)
                        {
                            if (Scenehandler.instance != null)
                                StartCoroutine(Scenehandler.instance.HandlePick(ct, c, this));

                            TutorialManager.I.ShowInGameTutorialMessage(TutorialEventTypes.Pick, picks);

                            Delegator.I.CubesPicked(ct, c);
                        }
                    }
                    else
                    {
                        cancelSelection();
                    }

                    // clear is true only for a cancelled chain; it becomes the sendIt flag that
                    // updateLine passes to Scenehandler.
                    clearSelectionandHazards(clear);
                }
            }
            else
            {
                clearSelection();
            }
        }
    }
    /// <summary>
    /// Adds o to the end of the chain or removes the current last entry. On removal, o must be that
    /// last entry, because the removal ignores o's position. The cube and its hazard neighbours are
    /// notified either way.
    /// </summary>
    void selectionChange(bool add, GameObject o)
    {
        isNormalSel = false;

        if (add)
        {
            isNormalSel = true;
            sel.Add(o);
        }
        else
        {
            sel.RemoveAt(sel.Count - 1);
        }
        o.SendMessage("YouAreChosenOne", add, SendMessageOptions.DontRequireReceiver);

        //report the neighbours for hazards
        int ind = cl.IndexOf(o);
        // Cubes not on the board, e.g. mid-refill, get no neighbour or bomb notices.
        if (ind != -1)
        {
            if (ind - GridX >= 0 && cl[ind - GridX] != null)
                checkHaz(cl[ind - GridX], add);

            if (ind + GridX < GridX * GridY && cl[ind + GridX] != null)
                checkHaz(cl[ind + GridX], add);

            if (ind % GridX > 0 && cl[ind - 1] != null)
                checkHaz(cl[ind - 1], add);

            if (ind % GridX < GridX - 1 && cl[ind + 1] != null)
                checkHaz(cl[ind + 1], add);


            // Saved before the bomb probe, so cubes reached by it through BombExplosion and
            // checkPos get the same add or remove flag.
            seladdition = add;


            //Bombs are checked with a separate bomb-specific method.
            isNormalSel = false;
            // A Bomb is asked, with its slot index, which cubes it would hit.
            if (cl[ind].tag == "Bomb")
                cl[ind].SendMessage("AskBomb", ind, SendMessageOptions.DontRequireReceiver);
        }
    }
    /// <summary>
    /// Forwards the selection change only to neighbours registered as hazard cubes.
    /// </summary>
    void checkHaz(GameObject o, bool add)
    {
        int checkIndex = hazardCubes.IndexOf(o);
        if (checkIndex != -1)
            o.SendMessage("NeighbourSelection", add, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Rebuilds the board from scratch: reads the grid size, sets the spawn height and camera field
    /// of view, fills grid, destroys old cubes, creates a new board, and rebuilds once if it starts
    /// deadlocked. It then greys everything until picking is allowed.
    /// </summary>
    public virtual void InitGame()
    {
        internalInit();

    

        BaseLevelData rld = Delegator.I.CurrentScene.LevelData;

        picks = 0;

        // Scene level data takes priority; otherwise the dimensions come from the Level object.
        if (rld != null)
        {
            GridX = (int)rld.GridSize.x;
            GridY = (int)rld.GridSize.y;
        }
        else//OLDWAY
        {
            GridX = ((Level) g.lvl).GridX;
            GridY = ((Level) g.lvl).GridY;
        }

        if (hazardCubes.Count > 0)
            hazardCubes.Clear();

        // Taller boards raise the spawn row, e.g. GridY 8 puts it at 3.5 + 3 = 6.5.
        TopRowPos = DefaultTopRowPos;
        if (GridY > 5)
            TopRowPos = DefaultTopRowPos + (GridY - 5);

        //move blocker to fit the board.
        if(BlockerObject)
        {
            BlockerObject.transform.position = new Vector3(BlockerObject.transform.position.x, BlockerObject.transform.position.y, TopRowPos + 1);
        }

        // 114.59156 is 2 * 180 / pi, so this is twice the half-angle in degrees: the vertical
        // field of view at which GridX columns fill the screen width at the camera's distance.
        // E.g. GridX 6, camera z -10, aspect 0.5625: atan(3 / 5.625) is about 0.49 rad, giving
        // about 56 degrees. Results under 29 are raised to 29.
        float newFov = 114.59156f *
            Mathf.Atan((0.5f * GridX) / (Mathf.Abs(Camera.main.transform.position.z) * (Screen.width * 1.0f / Screen.height)));

        float DEFAULT_VALUE = 29f;

        Camera.main.fieldOfView = newFov <= DEFAULT_VALUE ? DEFAULT_VALUE : newFov;

        GameDataHack.inst.ParticleCamera.fieldOfView = Camera.main.fieldOfView;


        // Slots are centred on x = 0 one unit apart, e.g. GridX 6 gives x from -2.5 to 2.5. y runs
        // from TopRowPos - GridY for row 0 up to TopRowPos - 1 for the top row, and the extra rows
        // above start at TopRowPos.
        for (int i = 0; i < GridX * (GridY * 2); i++)
        {
            grid[i].x = GridX / -2f + 0.5f + i % GridX;
            grid[i].y = (GridY - (i / GridX)) * -1 + TopRowPos;
        }

        transit.Clear();
        sel.Clear();
        // Destroys the old board's cubes before the list is reset.
        foreach (GameObject asa in cl)
        {
            Destroy(asa);
        }
        cl.Clear();

        b.ClearBag();
        qBag.ClearBag();

        updateLine(false);

        //cube creation must be done manually
        int i3 = 0;
        int i2 = 0;

        // cl must hold GridX * GridY nulls before createBoard, because createCube writes by index
        // and skips occupied slots.
        for(i3 = 0; i3 < GridX * GridY; i3++)
            cl.Add(null);        

        createBoard(rld);


        if (TempBlockerObject)
            TempBlockerObject.SetActive(false);

        // Only one rebuild is tried; a second deadlocked board is kept.
        if(Helpers.DeadlockCheck(cl, GridX, GridY))
        {
            Debug.LogError("DeadLock when creating a board, recreating it.!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            createBoard(rld);
        }

        // Greying is delayed by a short wait.
        StartCoroutine(waitForGrey());
    }

    /// <summary>
    /// After 0.1 seconds, blocks picking, clears started so Update ungreys once picking is enabled
    /// again, and greys every cube.
    /// </summary>
    public virtual IEnumerator waitForGrey()
    {
        //some timing issue with the grey state.
        yield return new WaitForSeconds(0.1f);
        started = false;
        g.playerCanPick = false;
        setGrey(String.Empty, true);
    }

    /// <summary>
    /// Empties the board, then places blockers and fills every remaining slot. Each blocker is
    /// queued in qBag just before createCube is called for its slot, so that call uses it. Occupied
    /// slots are skipped in the final fill, so blockers survive it.
    /// </summary>
    private void createBoard(BaseLevelData rld)
    {
        int i = 0;
        int i2 = 0;

        for (i = 0; i < cl.Count; i++)
        {
            if (cl[i] != null)
            {
                Destroy(cl[i]);
                cl[i] = null;
            }
        }

        qBag.ClearBag();

        if (rld != null)
        {
            // On level 9, the tutorial's LessBlockers event removes all level blockers.
            if (DataMaster.I.GetCurrentLevel() == 9 && TutorialManager.I.CheckTutorialSpecialEvent(TutorialEvent.LessBlockers))
                rld.BlockObjects = null;

            if (rld.BlockObjects != null)
            {
                for (i = 0; i < rld.BlockObjects.Count; i++)
                {
                    if (rld.BlockObjects[i] != null)
                    {
                        // Null entries in BlockObjects leave their slot to the normal fill.
                        qBag.AddOneTimeItem(rld.BlockObjects[i]);
                        createCube(grid[i], i, false, false);
                    }
                } 
            }
        }
        else
        {
            if (((Level)g.lvl).StaticBlockerPrefab != null)
            {
                for (i2 = 0; i2 < ((Level)g.lvl).StaticBlockerLocations.Length; i2++)
                {
                    qBag.AddOneTimeItem(((Level)g.lvl).StaticBlockerPrefab);
                    createCube(grid[((Level)g.lvl).StaticBlockerLocations[i2]], ((Level)g.lvl).StaticBlockerLocations[i2], false, false);
                }
            }

            if (((Level)g.lvl).RemovableBlockerPrefab != null)
            {
                for (i2 = 0; i2 < ((Level)g.lvl).RemovableBlockerLocations.Length; i2++)
                {
                    qBag.AddOneTimeItem(((Level)g.lvl).RemovableBlockerPrefab);
                    createCube(grid[((Level)g.lvl).RemovableBlockerLocations[i2]], ((Level)g.lvl).RemovableBlockerLocations[i2], false, false);
                }
            }
        }

        b.ClearBag();

		// Basic cube data with weights is used when present; otherwise the Level attributes list
		// is used.
		if(g.lvl.BasicCubeData != null && g.lvl.BasicCubeData.Length > 0)
		{
			for(i = 0; i < g.lvl.BasicCubeData.Length; i++)
				b.AddItem(g.lvl.BasicCubeData[i].BasicCubePrefab, g.lvl.BasicCubeData[i].Weight);
		}
		else
		{
        	for (i = 0; i < ((Level)g.lvl).attributes.Length; i++)
            	b.AddItem(((Level)g.lvl).attributes[i].cubePrefab, ((Level)g.lvl).attributes[i].weight);
		}






        // Every empty slot gets a random cube from b, unless qBag still holds queued items.
        for (i = 0; i < cl.Count; i++)
        {
            createCube(grid[i], i, false, false);
        }

    }
    /// <summary>
    /// Draws the chain path with one of the two line renderers, or clears both below the minimum
    /// chain length, then reports the chain's type index and length to Scenehandler and Delegator.
    /// </summary>
    public virtual void updateLine(bool sendIt)
    {
        if (LineObject.Length == 2)
        {
            if (sel.Count >= ((Level)g.lvl).MinSelectionCount)
            {
                List<Vector3> path = new List<Vector3>();
                for (int i = 0; i < sel.Count; i++)
                    path.Add(new Vector3(sel[i].transform.position.x,
                                         sel[i].transform.position.y,
                                         ((Component)this).transform.position.z - 0.66f));

                if (sel.Count < Delegator.I.CurrentScene.GetLineWidthChangeLength())
                {
                    LineObject[1].ClearLR();
                    LineObject[0].ClearLR();
                    LineObject[0].CreateLine(path.ToArray(), -(Camera.main.transform.forward));
                }
                else
                {
                    LineObject[0].ClearLR();
                    LineObject[1].ClearLR();
                    LineObject[1].CreateLine(path.ToArray(), -(Camera.main.transform.forward));
                }

                

            }
            else
            {
                LineObject[0].ClearLR();
                LineObject[1].ClearLR();
                attNumber = -1;
            }
        }


        // sendIt is passed on only to Scenehandler.
        if(Scenehandler.instance)
            Scenehandler.instance.SelectionChanged(sendIt, findCubeType(currentTag), sel.Count);

        Delegator.I.SelectionChanged(findCubeType(currentTag), sel.Count);
    }

    /// <summary>
    /// Moves cubes one slot per pass into free space: straight down first, otherwise diagonally
    /// past a blocker. New cubes are spawned above empty or emptied top-row slots. It starts the
    /// animation if anything moved; otherwise it finishes a pending deadlock clear and checks for
    /// deadlock.
    /// </summary>
    void checkForMove()
    {
        int i = 0;
        int k = 0;

        // Starts at row 1 because row 0 has no slot below. Walls and Blockers never move.
        for (i = GridX; i < GridX * GridY; i++)
        {
            //if cube at i
            if (cl[i] != null)
            {
                //and space left below
                if (cl[i].tag != "Wall" && cl[i].tag != "Blocker")
                {
                    // Moving a cube into the slot below frees its slot. When that slot is in the
                    // top row, a new cube is spawned at the matching spawn-row position and falls
                    // in.
                    if (cl[i - GridX] == null)
                    {
                        transit.Add(cl[i]);//trans is used to animate the cube.
                        cl[i - GridX] = cl[i];
                        cl[i] = null;
                        if (i >= GridX * (GridY - 1))
                            createCube(grid[i + GridX], i, false, true);

                    }
                    //CHECK FOR DIAGONALS
                    else if (i % GridX > 0 && cl[i - GridX - 1] == null)
                    {
                        // Slides down-left only if the nearest occupied slot above, scanning up
                        // from the left neighbour's slot, is a Wall or Blocker, i.e. nothing can
                        // fall straight into the empty slot below-left. If that nearest cube is a
                        // normal one, the loop stops without moving, so straight falls are
                        // preferred.
                        for (k = i - 1; k < GridX * GridY; k += GridX)
                        {
                            if (cl[k] != null)
                            {
                                if (cl[k].tag == "Wall" || cl[k].tag == "Blocker")
                                {
                                    transit.Add(cl[i]);
                                    cl[i - GridX - 1] = cl[i];
                                    cl[i] = null;
                                    if (i >= GridX * (GridY - 1))
                                        createCube(grid[i + GridX], i, false, true);
                                }

                                // Stops after the first occupied slot in that column, whatever it
                                // holds.
                                break;
                            }
                        }
                    }
                    else if (i % GridX < GridX - 1 && cl[i - GridX + 1] == null)
                    {
                        for (k = i + 1; k < GridX * GridY; k += GridX)
                        {
                            if (cl[k] != null)
                            {
                                if (cl[k].tag == "Wall" || cl[k].tag == "Blocker")
                                {
                                    transit.Add(cl[i]);
                                    cl[i - GridX + 1] = cl[i];
                                    cl[i] = null;
                                    if (i >= GridX * (GridY - 1))
                                        createCube(grid[i + GridX], i, false, true);
                                }

                                break;
                            }
                        }
                    }


                }
            }
            else
            {
                // Empty top-row slots spawn a cube above themselves.
                if (i > GridX * (GridY - 1) - 1 && cl[i] == null)
                {
                    createCube(grid[i + GridX], i, false, true);
                }
            }
        }


        // The animation calls checkForMove again after landing, so cascades continue pass by pass.
        if (transit.Count > 0)
        {
            StartCoroutine(doMovementCycle());
        }
        else
        {//all movement done
         //clear deadlocked cubes
            if (deadlockList.Count > 0)
            {
                // Everything has settled after a deadlock clear, so the old off-board cubes are no
                // longer needed as templates and are removed silently.
                for (i = 0; i < deadlockList.Count; i++)
                {
                    if (deadlockList[i])
                        deadlockList[i].SendMessage("RemoveSelfSilent", SendMessageOptions.RequireReceiver);
                }
                deadlockList.Clear();

                SetGrey(false);
            }

            // With gogo set, the deadlock message is shown and the clear is delayed; otherwise the
            // board is cleared at once.
            if (Helpers.DeadlockCheck(cl, GridX, GridY))
            {
                if(Game.I.gogo)
                {
                    MessageSystem.I.ShowDeadlock();
                    StartCoroutine(waitforClearDeadlock());
                }
                else
                {
                    StartCoroutine(clearDeadLock());
                }
            }

        }
    }

    /// <summary>
    /// Moves every cube in transit toward its slot position plus this object's x and y by at most
    /// Gravity * deltaTime per axis per frame. y only moves downward. A cube within one step on
    /// both axes snaps into place and leaves the list. E.g. Gravity 2 at 60 fps moves about 0.033
    /// per frame, so a one-row fall takes about 30 frames.
    /// </summary>
    IEnumerator doMovementCycle()
    {
        //cache
        float tx = transform.position.x;
        float ty = transform.position.y;

        while (transit.Count > 0)
        {
            float movestep = Gravity * Time.deltaTime;


            // Iterates backwards so RemoveAt does not skip the next entry.
            for (int i = transit.Count - 1; i >= 0; i--)
            {
                int cubePos = cl.IndexOf(transit[i]);
                
                // Cubes removed from the board or destroyed while falling are dropped.
                if (cubePos == -1 || transit[i] == null)
                {
                    transit.RemoveAt(i);
                    continue;
                }

                // Snapping prevents the last partial step from overshooting the slot.
                if (Mathf.Abs((grid[cubePos].x + tx) - transit[i].transform.position.x) < movestep &&
                    Mathf.Abs((grid[cubePos].y + ty) - transit[i].transform.position.y) < movestep)
                {
                    transit[i].transform.position = new Vector3((grid[cubePos].x + tx),
                                                                (grid[cubePos].y + ty),
                                                                transit[i].transform.position.z);
                    transit[i].SendMessage("ShowStoppingAnimation", SendMessageOptions.DontRequireReceiver);
                    transit.RemoveAt(i);
                    continue;

                }

                if (Mathf.Abs((grid[cubePos].x + tx) - transit[i].transform.position.x) > movestep)
                {
                    transit[i].transform.position = new Vector3(transit[i].transform.position.x +
                                                                (movestep * ((grid[cubePos].x + tx) - transit[i].transform.position.x >= 0 ? 1 : -1)),
                                                                transit[i].transform.position.y,
                                                                transit[i].transform.position.z);
                }
                else
                {
                    transit[i].transform.position = new Vector3(grid[cubePos].x + tx,
                                                                transit[i].transform.position.y,
                                                                transit[i].transform.position.z);
                }
                // Only a downward step is applied; a cube below its target jumps up to it in one
                // frame.
                if (Mathf.Abs((grid[cubePos].y + ty) - transit[i].transform.position.y) > movestep)
                {
                    transit[i].transform.position = new Vector3(transit[i].transform.position.x,
                        transit[i].transform.position.y - movestep,
                        transit[i].transform.position.z);
                }
                else
                {
                    transit[i].transform.position = new Vector3(transit[i].transform.position.x,
                                                                grid[cubePos].y + ty,
                                                                transit[i].transform.position.z);
                }



            }

            yield return null;
        }//while

        // After everything lands, the next pass moves whatever can now fall.
        checkForMove();


    }

    /// <summary>
    /// Entry point for Delegator.CreateMoreCubes; each call starts its own delayed refill.
    /// </summary>
    public virtual void moveAndCreateMore()
    {
        StartCoroutine(delayedMoveAndCreateMore());
    }

    /// <summary>
    /// Waits out the pick delay, then counts the empty slots the coming cascade will fill and tops
    /// up qBag from b so it holds at least that many items. Items already queued, such as coins or
    /// bonuses, are used before random ones. Then it starts the movement.
    /// </summary>
    IEnumerator delayedMoveAndCreateMore()
    {
        //the delay thingie
        while (Time.time < picktime + waitBeforeMovement)
            yield return null;


        List<int> needCubes = new List<int>();
        // Scans downward, so a slot counts when the slot above, or above-left or above-right,
        // holds a movable cube or was itself counted. E.g. with two empty slots stacked under a
        // normal cube, both count and qBag is filled to two.
        for (int i = GridX * (GridY - 1); i >= 0; i--)
        {
            if (cl[i] == null)
            {

                // Of the top row, only the first slot is reached here, and it is counted whenever
                // empty.
                if (i > GridX * (GridY - 1) - 1)
                {
                    needCubes.Add(i);
                    // Adds a random item only when the count passes the current queue size, so the
                    // queue is never shortened.
                    if (needCubes.Count > qBag.Count())
                    {
                        qBag.AddOneTimeItem(b.GetNext());
                    }
                }
                else if ((cl[i + GridX] != null && cl[i + GridX].tag != "Wall" && cl[i + GridX].tag != "Blocker") ||
                         needCubes.IndexOf(i + GridX) != -1)
                {
                    needCubes.Add(i);
                    if (needCubes.Count > qBag.Count())
                    {
                        qBag.AddOneTimeItem(b.GetNext());
                    }
                }
                else if ((i % GridX > 0 && cl[i + GridX - 1] != null && cl[i + GridX - 1].tag != "Wall" && cl[i + GridX - 1].tag != "Blocker") ||
                         needCubes.IndexOf(i + GridX - 1) != -1)
                {
                    needCubes.Add(i);
                    if (needCubes.Count > qBag.Count())
                    {
                        qBag.AddOneTimeItem(b.GetNext());
                    }
                }
                else if ((i % GridX < GridX - 1 && cl[i + GridX + 1] != null && cl[i + GridX + 1].tag != "Wall" && cl[i + GridX + 1].tag != "Blocker") ||
                         needCubes.IndexOf(i + GridX + 1) != -1)
                {
                    needCubes.Add(i);
                    if (needCubes.Count > qBag.Count())
                    {
                        qBag.AddOneTimeItem(b.GetNext());
                    }
                }
            }
        }
        checkForMove();
    }

    /// <summary>
    /// Instantiates a cube for slot pos (pos -1 appends to cl) and places it at gridPos under this
    /// object, optionally adding it to transit so it falls into place. An occupied slot returns
    /// without creating anything.
    /// </summary>
    public virtual void createCube(Vector2 gridPos, int pos, bool forceRed, bool addToTransit)
    {
        GameObject cube = null;

        if (cl[pos] != null)
            return;//duh! you cannot create a cube where there's already one
        // forceRed applies only without BasicCubeData and always uses the second Level attribute's
        // prefab.
        if (forceRed && g.lvl.BasicCubeData == null)//OLDWAY
        {
            cube = Instantiate(((Level)Game.I.lvl).attributes[1].cubePrefab);
        }
        else
        {

            if (qBag.Count() == 0)
            {
                cube = Instantiate(b.GetNext());
            }
            else
            {
                // Null entries in qBag are skipped; if the queue runs out, b supplies the cube.
                while (cube == null && qBag.Count() > 0)
                {
                    cube = qBag.GetNext();
                }
                if (cube == null)
                    cube = b.GetNext();

                cube = Instantiate(cube);
            }
        }
        CubeDestroyer cd = cube.GetComponent<CubeDestroyer>();

        cube.transform.parent = ((Component)this).transform;

        // x is set from gridPos alone, while y is offset by this object's y.
        cube.transform.position = ((Component)this).transform.position;

        cube.transform.rotation = Quaternion.Euler(new Vector3(-90, 180, 0));

        Component[] renderers = cube.GetComponentsInChildren(typeof(MeshRenderer));
        for (int x = 0, xx = renderers.Length; x < xx; x++)
        {
            renderers[x].gameObject.layer =
                LayerMask.NameToLayer("CubeHandlerLayer");
        }



        cube.transform.position = new Vector3(gridPos.x, cube.transform.position.y, cube.transform.position.z);
        cube.transform.position = new Vector3(cube.transform.position.x, gridPos.y + transform.position.y, cube.transform.position.z);


        // Special and blocking tags are marked so they never grey out. Normal cubes created while
        // picking is blocked grey out at once to match the rest of the board.
        if (cube.tag == "stig" || cube.tag == "Coin" || cube.tag == "Bomb" ||
            cube.tag == "Blocker" || cube.tag == "MovingBlocker" || cube.tag == "Wall" || cube.tag == "Untagged")
        {
            if (cd != null)
                cd.cannotGrey = true;
        }
        else if(!g.playerCanPick)
        {
            cd.TryGreyOut(String.Empty);
        }

        if (pos == -1)
            cl.Add(cube);
        else
            cl[pos] = cube;

        if (addToTransit)
            transit.Add(cube);
    }


    /// <summary>
    /// Queues the cube in slot i for animation toward that slot and restarts the refill delay;
    /// Blockers and Walls are left alone.
    /// </summary>
    public virtual void CubeNewPos(int i)
    {
        if (cl[i].tag == "Blocker" ||
            cl[i].tag == "Wall")
            return;

        //we can add one cube
        picktime = Time.time;
        transit.Add(cl[i]);//it will be moved soon enough.
    }

    /// <summary>
    /// Adds at most one highlight copy per call while there are fewer copies than chain cubes, so
    /// the pool grows by one per call. Copies for chain cubes are placed over them, offset by
    /// HighlightZ; the rest are moved back to the template's z.
    /// </summary>
    public virtual void highlight(bool b)
    {
        if (HighlightObject)
        {
            if (hl.Count < sel.Count)
                hl.Add(Instantiate(HighlightObject, HighlightObject.transform.position, HighlightObject.transform.rotation));

            for (int i = 0; i < hl.Count; i++)
            {

                if (i < sel.Count && b != false)
                {
                    hl[i].transform.position = sel[i].transform.position;
                    hl[i].transform.position = new Vector3(hl[i].transform.position.x, hl[i].transform.position.y, hl[i].transform.position.z + HighlightZ);
                }
                else
                {
                    hl[i].transform.position = new Vector3(hl[i].transform.position.x, hl[i].transform.position.y, HighlightObject.transform.position.z);
                }

            }
        }
    }

 

    /// <summary>
    /// Queues one coin for the next spawn, but only before the game reaches the Ending state.
    /// </summary>
    public virtual void AddCoinCube()
    {
        if (TG_CoinPrefab != null && (int)Game.I.state < (int)GameStates.Ending)
        {
            qBag.AddOneTimeItem(TG_CoinPrefab);
        }
    }

    /// <summary>
    /// Turning the state on swaps cubes for coins; turning it off removes the coins.
    /// </summary>
    public virtual void TopGearStateChanged(bool b)
    {
        if (b)
            ReplaceWithCoinCubes();
        else
            RemoveCoinCubes();
    }

    /// <summary>
    /// Queues one coin and replaces every non-wall cube whose CubeDestroyer allows it with a coin
    /// at the same position. The swap is immediate and nothing is added to transit.
    /// </summary>
    public virtual void ReplaceWithCoinCubes()
    {
        int i;

        if (ReplacePowerupsWithCoins && TG_CoinPrefab != null)
        {
            AddCoinCube();

            for (i = 0; i < cl.Count; i++)
            {
                if (cl[i] != null &&
                    cl[i].tag != "Wall" &&
                    ((CubeDestroyer)cl[i].GetComponent(typeof(CubeDestroyer))).CanBeReplacedWithCoin)
                {
                    GameObject co = Instantiate(TG_CoinPrefab);

                    Component[] renderers = co.GetComponentsInChildren(typeof(MeshRenderer));
                    for (int x = 0, xx = renderers.Length; x < xx; x++)
                    {
                        renderers[x].gameObject.layer =
                            LayerMask.NameToLayer("CubeHandlerLayer");
                    }

                    co.transform.position = cl[i].transform.position;
                    co.transform.parent = ((Component)this).transform;
                    // The old cube is destroyed after the coin takes its position.
                    Destroy(cl[i]);

                    cl[i] = co;
                }
            }

        }
    }

    public virtual void RemoveOvertakeCube() {
        StartCoroutine(removeOvertakeCube());
    }

    /// <summary>
    /// Waits until nothing is falling, then removes every takeover cube and starts one refill per
    /// removed cube. Each removal restarts the delay, so all refills wait from the last one.
    /// </summary>
    IEnumerator removeOvertakeCube()
    {
        while (transit.Count > 0)
            yield return null;

        for (int i = 0; i < cl.Count; i++)
        {
            if (cl[i] != null)
            {
                CubeDestroyer cd = (CubeDestroyer)cl[i].GetComponent(typeof(CubeDestroyer));
                if (cd != null && cd.IsTakeover)
                {
                    picktime = Time.time;
                    waitBeforeMovement = DefaultWaitBeforeMovement;

                    cd.RemoveSelf();
                    cl[i] = null;

                    moveAndCreateMore();
                }
            }
        }

    }

    /// <summary>
    /// Removes every coin silently and leaves the slots empty, but only while picking is allowed;
    /// no refill is started here.
    /// </summary>
    public virtual void RemoveCoinCubes()
    {
        if (!Game.I.playerCanPick)
            return;

        for (int i = 0; i < cl.Count; i++)
        {
            if (cl[i] != null)
            {
                if (cl[i].tag == "Coin")
                {
                    cl[i].SendMessage("RemoveSelfSilent", SendMessageOptions.RequireReceiver);
                    cl[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Makes at most GridX * GridY random attempts, so fewer than amount coins may be placed.
    /// Untagged cubes, walls, existing coins and chain cubes are never replaced.
    /// </summary>
    public virtual void OnAddCoinsOnRandomSpot(int amount)
    {
        int am = 0;

        for (int i = 0; TG_CoinPrefab != null && am < amount && i < GridX * GridY; i++)
        {
            int r = UnityEngine.Random.Range(0, GridX * GridY);
            if (cl[r] != null && cl[r].tag != "Untagged" && cl[r].tag != "Wall" && cl[r].tag != "Coin" && sel.IndexOf(cl[r]) == -1)
            {
                swapCube(TG_CoinPrefab, r);
                am++;
            }
        }
    }

    /// <summary>
    /// Keeps drawing random slots until one holds a cube that is neither Untagged nor a Wall, then
    /// replaces it with a copy of o.
    /// </summary>
    public virtual void OnAddCubeOnRandomSpot(GameObject o)
    {
        while (true)
        {
            int r = UnityEngine.Random.Range(0, GridX * GridY);
            if (cl[r] != null && cl[r].tag != "Untagged" && cl[r].tag != "Wall")
            {
                swapCube(o, r);
                break;
            }
        }
    }

    /// <summary>
    /// Replaces the cube in slot i with a new instance of o at the slot's position and keeps it in
    /// transit if the old cube was falling.
    /// </summary>
    public virtual void swapCube(GameObject o, int i)
    {
        int it = transit.IndexOf(cl[i]);

        Destroy(cl[i]);

        cl[i] = Instantiate(o);

        // The new cube is appended to transit, so its place in the list changes.
        if (it > -1)
        {
            transit.RemoveAt(it);
            transit.Add(cl[i]);
        }

        Component[] renderers = cl[i].GetComponentsInChildren(typeof(MeshRenderer));
        for (int x = 0, xx = renderers.Length; x < xx; x++)
        {
            renderers[x].gameObject.layer =
                LayerMask.NameToLayer("CubeHandlerLayer");
        }

        cl[i].transform.parent = ((Component)this).transform;

        // z comes from this object's position.
        cl[i].transform.position = ((Component)this).transform.position;

        cl[i].transform.position = new Vector3(grid[i].x, cl[i].transform.position.y, cl[i].transform.position.z);
        cl[i].transform.position = new Vector3(cl[i].transform.position.x, grid[i].y + transform.position.y, cl[i].transform.position.z);
    }

    public virtual void AddBonus(GameObject o)
    {
        qBag.AddOneTimeItem(o);
    }

    /// <summary>
    /// Clears the slot of a cube that removed itself; unknown objects are ignored.
    /// </summary>
    public virtual void Popped(GameObject o)
    {
        int r = cl.IndexOf(o);
        if (r != -1)
            cl[r] = null;
    }

    /// <summary>
    /// Sweeps from pos outward along the row, the column, or both, depending on the bomb type; pos
    /// itself is not visited. E.g. with GridX 6, a Left bomb at 14 visits 13 and 12, and Right
    /// visits 15, 16 and 17. explosion false only probes the cubes for highlighting.
    /// </summary>
    public virtual void BombExplosion(int pos, BombTypes t, bool explosion)
    {
        if (t == BombTypes.Left)
            wipeLeft(pos, explosion);

        if (t == BombTypes.Right)
            wipeRight(pos, explosion);

        if (t == BombTypes.LR)
        {
            wipeLeft(pos, explosion);
            wipeRight(pos, explosion);
        }

        if (t == BombTypes.UD)
        {
            wipeUp(pos, explosion);
            wipeDown(pos, explosion);

        }

        if (t == BombTypes.All)
        {
            wipeLeft(pos, explosion);
            wipeRight(pos, explosion);
            wipeUp(pos, explosion);
            wipeDown(pos, explosion);
        }


    }

    /// <summary>
    /// Each wipe continues to the board edge; walls skip only their own slot in checkPos and do not
    /// stop the sweep.
    /// </summary>
    void wipeLeft(int p, bool explosion)
    {

        while (p % GridX > 0)
        {
            p--;
            checkPos(p, explosion);
        }
    }
    void wipeRight(int p, bool explosion)
    {

        while (p % GridX < GridX - 1)
        {
            p++;
            checkPos(p, explosion);
        }
    }
    void wipeUp(int p, bool explosion)
    {

        while (p + GridX < GridX * GridY)
        {
            p += GridX;
            checkPos(p, explosion);
        }
    }
    void wipeDown(int p, bool explosion)
    {

        while (p - GridX >= 0)
        {
            p -= GridX;
            checkPos(p, explosion);
        }
    }

    /// <summary>
    /// Chain cubes are skipped because the pick already handles them.
    /// </summary>
    void checkPos(int p, bool explosion)
    {
        if (cl[p] != null)
        {
            if (sel.IndexOf(cl[p]) == -1)
            {
                GameObject o = cl[p];

                if (o.tag == "Wall")
                    return;

                // The slot is cleared before any messages are sent, so a chained bomb's sweep
                // already finds it empty.
                if (explosion)
                    cl[p] = null;

                // Bombs in the path are chained: set off on explosion, asked for their own area on
                // a probe.
                if (o.tag == "Bomb")
                {
                    if (explosion)
                        o.SendMessage("ExplodeBomb", p, SendMessageOptions.DontRequireReceiver);
                    else
                        o.SendMessage("AskBomb", p, SendMessageOptions.DontRequireReceiver);
                }
                // Wiped cubes get 0 as their type value; probed cubes are marked as selected or
                // unselected using the last selection direction.
                if (explosion)
                    o.SendMessage("DestroySelf", 0, SendMessageOptions.DontRequireReceiver);
                else
                    o.SendMessage("YouAreChosenOne", seladdition, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// Toggles a temporary blocker. With no tag saved, it rolls TempBlockerChance percent; Range(0,
    /// 100) gives 0 to 99, so a chance of 25 succeeds 25 times in 100. On success it shows the
    /// overlay on a random slot and retags that cube as Blocker. The next call hides the overlay
    /// and restores the saved tag.
    /// </summary>
    void doTempBlockThing()
    {
        if (TempBlockerObject)
        {

            if (prevTag == String.Empty)
            {
                if (UnityEngine.Random.Range(0, 100) < ((Level)g.lvl).TempBlockerChance)
                {
                    int r = UnityEngine.Random.Range(0, cl.Count);
                    tmpBlocked = cl[r];
                    TempBlockerObject.SetActive(true);
                    TempBlockerObject.transform.position = new Vector3(grid[r].x,
                                                                       grid[r].y + transform.position.y,
                                                                       cl[r].transform.position.z + TempBlockerPositionZ);


                    prevTag = tmpBlocked.tag;

                    // Walls keep their tag, and the saved tag still lets the next call restore
                    // them.
                    if (tmpBlocked.tag != "Wall")
                        tmpBlocked.tag = "Blocker";
                }

            }
            else
            {
                TempBlockerObject.SetActive(false);

                if (tmpBlocked)
                    tmpBlocked.tag = prevTag;

                prevTag = String.Empty;
            }
        }
    }

    /// <summary>
    /// Queues o so that the next spawned cube is a copy of it.
    /// </summary>
    public virtual void AddOneTimeCube(GameObject o)
    {
        qBag.AddOneTimeItem(o);
    }

    public virtual void AddGearPickup(GameObject o)
    {
        qBag.AddOneTimeItem(o);
    }

    /// <summary>
    /// The hazard cube lists are managed only through these two calls.
    /// </summary>
    public virtual void addHazardCube(GameObject o)
    {
        hazardCubes.Add(o);
    }

    public virtual void removeHazardCube(GameObject o)
    {
        hazardCubes.Remove(o);
    }

    /// <summary>
    /// Indexes outside the board are ignored.
    /// </summary>
    public virtual void OnSettingAllowedOrb(int i)
    {
        if(i >= 0 && i < cl.Count)
            TutorialManager.I.SetAllowedOrb(cl[i]);
    }

    public virtual void SetGrey(bool b)
    {
        setGrey(String.Empty, b);
    }

    /// <summary>
    /// Stores tag as the locked chain colour and asks every cube to grey out against it. Ungreying
    /// only happens while picking is allowed.
    /// </summary>
    public virtual void setGrey(String tag, bool grey)
    {

        currentTag = tag;
        for (int i = 0; i < cl.Count; i++)
        {
            if (cl[i] != null)
            {
                if (grey)
                    cl[i].SendMessage("TryGreyOut", tag, SendMessageOptions.DontRequireReceiver);
                else
                {
                    if (g.playerCanPick)
                        cl[i].SendMessage("StopGreyOut", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    /// <summary>
    /// Returns the tag's index in BasicCubeData by TagName or, without that data, in the Level
    /// attributes by AttributeName; -1 for an empty or unknown tag.
    /// </summary>
    int findCubeType(String tagName)
    {
        int i = 0;

        if (tagName != String.Empty)
        {
            if (g.lvl.BasicCubeData != null && g.lvl.BasicCubeData.Length > 0)
            {
                for (i = 0; i < g.lvl.BasicCubeData.Length; i++)
                {
                    if (g.lvl.BasicCubeData[i].TagName == tagName)
                        return i;
                }
            }
            else
            {
                for (i = 0; i < ((Level)g.lvl).attributes.Length; i++)
                {
                    if (((Level)g.lvl).attributes[i].AttributeName == tagName)
                        return i;
                }
            }
        }

        return -1;
    }

    /**********************************************************
    /
    /    DEADLOCK STUFF
    /
    **********************************************************/

    public virtual IEnumerator waitforClearDeadlock()
    {
        // Gives the deadlock message time to show before the board is cleared.
        yield return new WaitForSeconds(WaitTimeBeforeClearingDeadlock);
        StartCoroutine(clearDeadLock());
    }

    /// <summary>
    /// Clears a deadlocked board after a one-frame wait by moving every movable cube off the board
    /// and letting the normal refill cascade rebuild it. Walls and Blockers stay in place.
    /// </summary>
    IEnumerator clearDeadLock()
    {

        yield return null;


        clearSelection();
        deadlockList.Clear();


        int i = 0;

        transit.Clear();

        for (i = 0; i < cl.Count; i++)
        {
            if (cl[i] == null || cl[i].tag == "Wall" || cl[i].tag == "Blocker")
                continue;

            // The cube itself is queued as the template for a new cube, so the refill brings back
            // the same cube types.
            qBag.AddOneTimeItem(cl[i]);


            deadlockList.Add(cl[i]);

            // Moved 300 units aside rather than destroyed, because the refill still instantiates
            // from these objects. checkForMove removes them once the board has settled.
            cl[i].transform.position = new Vector3(300 + cl[i].transform.position.x,
                                                   cl[i].transform.position.y,
                                                   cl[i].transform.position.z);

            cl[i] = null;
        }

        setGrey(String.Empty, false);
        // Only top-row slots spawn in the first pass; the rest fill as the cascade repeats.
        checkForMove();

    }

    //CLEAR STUFF------------------------------------------------
    void clearSelection()
    {
        // Deselects from the end because selectionChange always removes the last entry.
        if (sel.Count > 0)
        {
            for (int i = sel.Count - 1; i >= 0; i--)
            {
                selectionChange(false, sel[i]);
            }
            Delegator.I.ClearPicked();
            sel.Clear();
            updateLine(false);
        }
    }

    /// <summary>
    /// Empties the chain without per-cube deselect messages, tells every hazard cube it has no
    /// selected neighbour, releases the colour lock and redraws the line.
    /// </summary>
    void clearSelectionandHazards(bool send)
    {
        sel.Clear();
        for (int i = 0; i < hazardCubes.Count; i++)
        {
            hazardCubes[i].SendMessage("NeighbourSelection", false, SendMessageOptions.DontRequireReceiver);
        }
        setGrey(String.Empty, false);
        updateLine(send);
    }

    /// <summary>
    /// Reports a chain length of 0 first, then deselects each cube from the tip backwards.
    /// currentTag is left for the caller to reset.
    /// </summary>
    void cancelSelection()
    {
        Delegator.I.SelectionChanged(findCubeType(currentTag), 0);

        for (int i = sel.Count - 1; i >= 0; i--)
        {
            selectionChange(false, sel[i]);
        }

        Delegator.I.ClearPicked();
    }
}
