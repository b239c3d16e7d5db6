/*
 * Runs the tutorial for one campaign by turning game events into message bubbles on a canvas. Game
 * code reports an event to ShowInGameTutorialMessage, which closes any open bubble, looks up a
 * matching message in the TutorialData instance created in Start, and, for a step that is not
 * ignored, waits one frame in soonTM to restrict input, place a tapping hand and spawn the bubble.
 * Restricting input disables other active buttons and toggles and records them, and it hooks a
 * listener onto the allowed control. When that control is clicked, the listener closes the bubble,
 * which advances the step and re-enables the recorded controls. The state shared across these
 * calls lives in o, skip, PleaseIgnore, stillWaiting and the allowed-control fields, and the
 * single instance is reached through I.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using Prime31;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Messages are looked up only while the current campaign's ID equals this value; in other
    /// campaigns ShowInGameTutorialMessage and CheckPrefill do nothing, and IsTutorialLevelOver
    /// reports true.
    /// </summary>
    public string TutorialCampaignID = "ENGLAND";

    /// <summary>
    /// Set true by CreateBubble for TextBubble messages and false whenever CloseTutorialBubble
    /// destroys a bubble.
    /// </summary>
    public bool TutorialIsBlocking { get; set; }
    /// <summary>
    /// Copied from the current step only when a found message's step is not ignored.
    /// </summary>
    public int MinSelectionCount { get; set; }//for all cases in which we only need to select a specific number of orbs

    [SoundGroup]
    public string TutorialPopupSound;

    /// <summary>
    /// Set by SetOnlyAllowedObject and cleared by restoreSituation; while set, IsTouchAllowed
    /// accepts only this object, and setMapHand anchors the map hand to it.
    /// </summary>
    public GameObject AllowedObject { get; set; }
    /// <summary>
    /// Assigned from the current step every time a message is found, even for ignored steps.
    /// </summary>
    public GameObject[] TakeOverCubes { get; set; }

    public GameObject TutorialDataPrefab;
    public Canvas CanvasToShowtutorial;

    /// <summary>
    /// Null when no prefab is assigned or it lacks the component, which is why the public entry
    /// points test it before use.
    /// </summary>
    TutorialData data;
    GameObject dataObj;
    /// <summary>
    /// The bubble currently shown; null means no bubble is open, which CloseTutorialBubble treats
    /// as permission to create a new one.
    /// </summary>
    GameObject o;

    float lastTutorialShowtime;

    /// <summary>
    /// Controls switched off by SetOnlyAllowedObject, kept so that restoreSituation re-enables
    /// exactly these and no others.
    /// </summary>
    List<Button> disabledButtons = new List<Button>();
    List<Toggle> disabledToggles = new List<Toggle>();
    /// <summary>
    /// The allowed control that carries a tutorial listener; each click handler clears its field
    /// after detaching, and CloseTutorialBubble reads whether one is set to decide whether a bubble
    /// stays open.
    /// </summary>
    Button allowedObjectButton;
    Toggle allowedObjectToggle;

    /// <summary>
    /// Hands are instantiated on first use, then only reactivated and moved.
    /// </summary>
    GameObject maphand;
    GameObject uihand;

    /// <summary>
    /// Set by CheckForSkippedStep so that CloseTutorialBubble destroys the open bubble without its
    /// keep-open checks; cleared again at the end of ShowInGameTutorialMessage.
    /// </summary>
    bool skip;
    /// <summary>
    /// When true, the next bubble close keeps the current step instead of advancing, and the flag
    /// is reset.
    /// </summary>
    public bool PleaseIgnore { get; set; }
    public TutorialStep dummyStep { get; set; } = new TutorialStep { IsIgnored = true };
    /// <summary>
    /// Lets Before_Start show even when the level's gas check fails; the flag is consumed as soon
    /// as Before_Start passes that check.
    /// </summary>
    public bool AdForRaceWatched { get; set; }
    /// <summary>
    /// Limits SendCaravanTutorialEvent to one message per manager instance.
    /// </summary>
    bool caravanTutShown;
    /// <summary>
    /// True from the start of soonTM until its bubble exists, so IsTutorialLevelOver does not
    /// report the level over during that frame gap.
    /// </summary>
    bool stillWaiting;

    public static TutorialManager _inst;
    /// <summary>
    /// Keeps MovingToGarage from clearing tutorial data once; it is set at level 8 when the car
    /// performance is 80 or below.
    /// </summary>
    bool dontResetOnGarage;
    public static TutorialManager I { get { return _inst; } }

    /// <summary>
    /// The first instance registers itself as _inst; a later duplicate destroys only this
    /// component, not its GameObject.
    /// </summary>
    void Awake()
    {
        AdForRaceWatched = false;
        if (_inst == null) _inst = this;
        else
        {
            Debug.LogError("TutorialManager already exists in " + gameObject.name + ". Removing extra TutorialManager from " + gameObject.name);
            Destroy(this);
        }
        if (CanvasToShowtutorial == null)
            Debug.LogError("Tutorial in " + gameObject.name + " is missing Canvas where tutorial should be shown!");
        PleaseIgnore = false;
    }

    void Start()
    {
        if (TutorialDataPrefab != null) // we may create an empty, default tutorial object!
        {
            // The instance keeps the manager's world pose when parented (true); message lookup
            // only works if its TutorialData component is found.
            dataObj = (GameObject)Instantiate(TutorialDataPrefab, transform.position, transform.rotation);
            if (dataObj != null)
            {
                dataObj.transform.SetParent(transform, true);
                data = dataObj.GetComponent<TutorialData>();
                if (data == null)
                    Debug.LogError("Tutorial couldn't find TutorialData from given data prefab " + dataObj.name + ". Tutorial won't work!");
            }
            else
                Debug.LogError("TutorialManager failed to create TutorialData object");
        }
    }

    /// <summary>
    /// Waits two frames, then launches the story for the current level on BeforeStart or PreRace
    /// events; other event types launch nothing. It is started before any tutorial checks, so it
    /// runs outside the tutorial campaign too.
    /// </summary>
    IEnumerator ShowStory(TutorialEventTypes aMessageEvent)
    {
        yield return null;
        yield return null;
        if (StoryLauncher.I != null)
        {
            switch (aMessageEvent)
            {
                case TutorialEventTypes.Before_Start:
                    StoryLauncher.I.LaunchStory(StoryEvents.BeforeStart, DataMaster.I.CurrentLevel);
                    break;
                case TutorialEventTypes.PreRace:
                    StoryLauncher.I.LaunchStory(StoryEvents.PreRace, DataMaster.I.CurrentLevel);
                    break;
            }
        }
    }
    #region external triggers
    /// <summary>
    /// picks is forwarded to the message lookup and also selects the level 12 potato case. The
    /// method returns without showing anything when the bubble stays open, the campaign is not the
    /// tutorial, or data or the canvas is missing.
    /// </summary>
    public void ShowInGameTutorialMessage(TutorialEventTypes messageEvent, int picks = 0)
    {
        // check if we have to show a story event
        StartCoroutine(ShowStory(messageEvent));

        // With default arguments this returns true when no bubble is open, when a non-text step
        // still holds an allowed control, or after closing the current bubble and advancing; only
        // then is a new message looked up.
        if (CloseTutorialBubble())
        {
            if (DataMaster.I.CurrentCampaign.ID != TutorialCampaignID) // ignore if tutorial campaign is over
                return;

            if (data != null && CanvasToShowtutorial != null)
            {
                if (messageEvent == TutorialEventTypes.PreRace)
                {
                    dontResetOnGarage = false;
                    // Example: at level 8, a performance of 81 jumps ahead via
                    // CheckForSkippedStep, while 80 instead marks the next garage visit to keep
                    // tutorial progress.
                    if (DataMaster.I.CurrentLevel == 8)
                    {
                        if (DataMaster.I.GetCarPerformance() > 80)
                        {
                            CheckForSkippedStep();
                        }
                        else
                        {
                            dontResetOnGarage = true;
                        }
                    }
                }
                if (messageEvent == TutorialEventTypes.Before_Start)
                {
                    // Before_Start needs enough gas for the level or a watched ad; the ad flag is
                    // spent only when this check passes.
                    if (!DataMaster.I.CheckGasForLevel(DataMaster.I.CurrentLevel) && !AdForRaceWatched)
                        return;

                    AdForRaceWatched = false;
                }

                if (messageEvent == TutorialEventTypes.Return_To_Map)
                {
                    // Example: on level 7 with 7 unlocked levels, the Return_To_Map message is
                    // suppressed; with 8 unlocked, processing continues. The same suppression
                    // covers levels 6 to 9 and level 17.
                    if (DataMaster.I.CurrentPlayer.UnlockedLevels.Count <= DataMaster.I.CurrentLevel)
                    {
                        if ((DataMaster.I.CurrentLevel >= 6 && DataMaster.I.CurrentLevel <= 9) ||
                            DataMaster.I.CurrentLevel == 17)
                        {
                            return;
                        }
                    }

                    if (DataMaster.I.CurrentLevel == 17)
                    {
                        // At level 17, a fuel capacity that is already upgraded or currently
                        // upgrading makes the explaining steps skippable.
                        if (DataMaster.I.CurrentPlayer.MaxFuel.UpgradeStep > 0 || DataMaster.I.CurrentPlayer.MaxFuel.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING))
                        {
                            CheckForSkippedStep();
                        }
                    }
                }

                TutorialMessage m;
                // A null result means no step matches this event, and nothing is scheduled.
                GameObject go = data.FindTutorialMessage(messageEvent, out m, picks);
                if (go != null)
                {
                    if (!data.StepIsIgnored())
                    {
                        MinSelectionCount = data.level().currentStep.MinSelectionCount;
                    }

                    TakeOverCubes = data.level().currentStep.ForcedOrbs;

                    // The ignored step is advanced past directly, so no bubble or input
                    // restriction is created for it.
                    if (data.StepIsIgnored()) // don't show a step that has been ignored
                    {
                        data.GoToNextStep();
                    }
                    else
                    {
                        // The bubble is created one frame later in soonTM.
                        StartCoroutine(soonTM(go, m));
                    }
                }
                // For a step that is not ignored, the potato trick count is raised with
                // ChangeValue(1) when it is below one, and then the scene's potato tutorial usage
                // is triggered.
                if ((DataMaster.I.CurrentLevel == 12 && picks == 1) || (DataMaster.I.CurrentLevel == 4 && messageEvent == TutorialEventTypes.After_Start)) // omg, so specific, am I lazy or dumb or both?
                {
                    if (!data.StepIsIgnored()) // or this
                    {
                        if (DataMaster.I.GetTrickCount("TRICK_POTATO") < 1)
                        {
                            DataMaster.I.GetOwnedTrickData("TRICK_POTATO").ChangeValue(1); // make sure to have one potato in that level
                        }
                        Delegator.I.CurrentScene.TutorialPotatoUsage();
                    }
                }

            }
        }
        // The early returns above leave skip set until a later call reaches this line.
        skip = false;
    }

    /// <summary>
    /// Input restriction comes first, because checkHand and setMapHand read the allowed control and
    /// AllowedObject that it sets; the bubble is created last.
    /// </summary>
    IEnumerator soonTM(GameObject p, TutorialMessage m)
    {
        stillWaiting = true;
        yield return null;

        if (data.level().currentStep.OnlyAllowedButtonName != string.Empty)
        {
            // The special name "FirstCaravan" scans rotary indices 0 to 19 for the first traffic
            // rotary found, allows the first grandchild of its vehicle points, and places the map
            // hand on it.
            if (data.level().currentStep.OnlyAllowedButtonName == "FirstCaravan")
            {
                TrafficRotary fCar = null;
                int index = 0;
                while (fCar == null && index < 20)
                {
                    RotaryHandler.I.TryGetTrafficRotary(index++, out fCar);
                }
                SetAllowedOrb(fCar.vehiclePoints.transform.GetChild(0).GetChild(0).gameObject);
                setMapHand();
            }
            else
            {
                // If no active object has this name, SetOnlyAllowedObject returns without
                // restricting anything.
                FindButton(data.level().currentStep.OnlyAllowedButtonName);
            }
        }
        else
            if (data.level().currentStep.OnlyAllowedOrbIndex > -1)
        {
            // An orb index is used only when no button name is given; -1 or lower means no orb
            // restriction.
            Delegator.I.SetAllowedOrb(data.level().currentStep.OnlyAllowedOrbIndex);
        }

        if (data.level().currentStep.ShowTappingHand)
            checkHand();

        CreateBubble(p, m);
        stillWaiting = false;
    }

    /// <summary>
    /// goOn shows the next step right away when its event type is Any; forced skips the keep-open
    /// checks, as ResetSituation needs. A false result tells ShowInGameTutorialMessage not to open
    /// a new bubble.
    /// </summary>
    public bool CloseTutorialBubble(bool goOn = false, bool forced = false)
    {
        if (!forced && !skip)
        {
            // The bubble stays open, with true returned, when there is none or when an allowed
            // control is waiting and the step's message is not a TextBubble; the click handler
            // closes it later.
            if (o == null || ((allowedObjectButton != null || allowedObjectToggle != null) && data.level().currentStep != null && data.level().currentStep.message != null && data.level().currentStep.message.TutorialMessageType != TutorialMessageTypes.TextBubble))
                return true; // returning true means that we are allowed to create a new bubble
        }
        if (o != null)
        {
            TutorialIsBlocking = false;
            Destroy(o);
            o = null;

            // For a text bubble with an allowed control still waiting, the bubble is destroyed but
            // the step, disabled controls and hands are left as they are, and false is returned.
            if ((allowedObjectButton != null || allowedObjectToggle != null) && (data.level().currentStep.message.TutorialMessageType == TutorialMessageTypes.TextBubble))
                return false;
            
            // PleaseIgnore absorbs exactly one advance.
            if (PleaseIgnore)
            {
                PleaseIgnore = false;
            }
            else
            {
                data.GoToNextStep();
            }
            // Runs only after a bubble was actually destroyed, so input and hands are released
            // together with the step change.
            restoreSituation();
            if (maphand != null)
                maphand.SetActive(false);
            if (uihand != null)
                uihand.SetActive(false);

            if (goOn && data.level().currentStep != null && data.level().currentStep.TutorialEvent == TutorialEventTypes.Any)
            {
                ShowInGameTutorialMessage(TutorialEventTypes.Any);
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: in the tutorial campaign, 3 unlocked levels gives false and 4 gives true; any other
    /// campaign gives true.
    /// </summary>
    public bool BasicTutorialIsOver()
    {
        // get's called from casual race end, to unlock active parts
        // returns true if the campaign ain't tutorial anymore OR
        //         if the tutorial is done which basically is finishing 4 levels
        if (I.TutorialCampaignID == DataMaster.I.CurrentCampaign.ID)
            if (DataMaster.I.CurrentPlayer.UnlockedLevels.Count <= 3)
                return false;

        return true;
    }

    public bool IsFirstTutorialLevel()
    {
        // True only when Game.I.gogo is set, the tutorial campaign is active and the current level
        // is 1.
        return Game.I.gogo && I.TutorialCampaignID == DataMaster.I.CurrentCampaign.ID && DataMaster.I.CurrentLevel == 1;
    }

    /// <summary>
    /// The step is reset before reporting PreRace, so the level's first step can match.
    /// </summary>
    public void NewLevelLoaded(int levelNumber)
    {
        if (data != null)
            data.ResetStep();
        ShowInGameTutorialMessage(TutorialEventTypes.PreRace);
    }

    public void SetAllowedOrb(GameObject o)
    {
        SetOnlyAllowedObject(o);
    }

    public void SetAllowedToggle(GameObject o, bool showHand)
    {
        SetOnlyAllowedObject(o);
        if (showHand)
            checkHand();
    }

    /// <summary>
    /// The manager's own object is neither a button nor a toggle, so every other active toggle and
    /// every interactable button except PauseButton is disabled, and none is allowed.
    /// </summary>
    public void BlockEverything()
    {
        SetOnlyAllowedObject(gameObject);
    }
    /// <summary>
    /// Re-enables controls without closing the bubble or changing the step.
    /// </summary>
    public void ReleaseEverything()
    {
        restoreSituation();
    }

    /// <summary>
    /// GameObject.Find only returns active objects; a miss leaves input unrestricted.
    /// </summary>
    public void FindButton(string name, bool showHand = false)
    {
        SetOnlyAllowedObject(GameObject.Find(name));
        if (showHand)
            setMapHand();
    }
    #endregion external triggers

    #region touch control
    /// <summary>
    /// Only active components are touched. Non-interactable buttons and PauseButton are neither
    /// disabled nor recorded, so restoreSituation leaves them alone, while every other active
    /// toggle is disabled. A null target returns without changing anything.
    /// </summary>
    void SetOnlyAllowedObject(GameObject o)
    {
        if (o == null)
            return;
        Button[] buttons = FindObjectsOfType(typeof(Button)) as Button[];
        foreach (Button b in buttons)
        {
            if (b.IsActive())
            {
                if (b.gameObject != o)
                {
                    if (b.interactable && b.gameObject.name != "PauseButton")
                    {
                        disabledButtons.Add(b);
                        b.enabled = false;
                    }
                }
                else
                {
                    allowedObjectButton = b;
                    // Buttons under a root named "Canvas", or named "Trick1", advance the tutorial
                    // through ButtonWasClicked; any other button gets NodeWasClicked, which only
                    // detaches itself.
                    if (allowedObjectButton.transform.root.name == "Canvas" || allowedObjectButton.gameObject.name == "Trick1")
                        allowedObjectButton.onClick.AddListener(ButtonWasClicked);
                    else // no node in tutorial map, we will always go on with next tutorial step when clicking a button there!
                        allowedObjectButton.onClick.AddListener(NodeWasClicked);
                }
            }
        }
        Toggle[] toggles = FindObjectsOfType(typeof(Toggle)) as Toggle[];
        foreach (Toggle t in toggles)
        {
            if (t.IsActive())
            {
                if (t.gameObject != o)
                {
                    disabledToggles.Add(t);
                    t.enabled = false;
                }
                else
                {
                    allowedObjectToggle = t;
                    allowedObjectToggle.onValueChanged.AddListener(ToggleWasClicked);
                }
            }
        }

        // Set even when the target is neither a button nor a toggle, such as a map orb, so that
        // IsTouchAllowed gates it.
        AllowedObject = o;
    }

    public void ResetSituation()
    {
        // A forced close advances the step unless PleaseIgnore is set; the tutorial data is then
        // cleared.
        CloseTutorialBubble(false, true);
        restoreSituation();
        if (data != null) data.Clear();
    }

    public void SendCaravanTutorialEvent()
    {
        if (!caravanTutShown)
        {
            caravanTutShown = true;
            ShowInGameTutorialMessage(TutorialEventTypes.Any);
        }
    }

    /// <summary>
    /// The null checks cover recorded controls destroyed since they were disabled. Clearing
    /// AllowedObject makes IsTouchAllowed accept everything again.
    /// </summary>
    void restoreSituation() // reenable that first disables
    {
        for (int c = 0; c < disabledButtons.Count; c++)
        {
            if (disabledButtons[c] != null)
            {
                disabledButtons[c].enabled = true;
            }
        }
        disabledButtons.Clear();

        for (int c = 0; c < disabledToggles.Count; c++)
        {
            if (disabledToggles[c] != null)
            {
                disabledToggles[c].enabled = true;
            }
        }
        disabledToggles.Clear();

        AllowedObject = null;
    }

    /// <summary>
    /// The two checks differ only when nothing is restricted: touch is allowed, but a forced garage
    /// upgrade is not.
    /// </summary>
    public bool IsTouchAllowed(GameObject o)
    {
        if (AllowedObject != null)
            return (o == AllowedObject);

        return true;
    }
    public bool CanGarageForceUpgrade(GameObject o)
    {
        if (AllowedObject != null)
            return (o == AllowedObject);

        return false;
    }

    #endregion touch control

    /// <summary>
    /// An empty CustomText_ID swaps in the dummy prefab and calls CheckForNext for the following
    /// step index. The bubble is parented without keeping its world pose and moved to the last
    /// sibling so it draws on top, and SetTexts is sent without requiring a receiver.
    /// </summary>
    void CreateBubble(GameObject b, TutorialMessage m)
    {
        if (m.CustomText_ID == string.Empty)
        {
            b = data.DummyObjectPrefab;
            data.level().CheckForNext(data.stepIndex + 1, false);
        }
        o = (GameObject)Instantiate(b, Vector3.zero, Quaternion.identity);
        if (o != null)
        {
            lastTutorialShowtime = Time.time;
            o.transform.SetParent(CanvasToShowtutorial.transform, false);
            o.transform.SetAsLastSibling();
            o.SendMessage("SetTexts", m, SendMessageOptions.DontRequireReceiver);
            if (m.TutorialMessageType == TutorialMessageTypes.TextBubble)
                TutorialIsBlocking = true;
            MasterAudio.PlaySound(TutorialPopupSound);
        }
    }

    /// <summary>
    /// Only detaches; the bubble and step are left unchanged.
    /// </summary>
    void NodeWasClicked()
    {
        if (allowedObjectButton != null)
        {
            allowedObjectButton.onClick.RemoveListener(NodeWasClicked);
            allowedObjectButton = null;
        }
    }

    /// <summary>
    /// In the garage with a next step, the next message is requested a frame later. Otherwise a
    /// PreRace step that has a next step schedules Before_Start for the next frame and returns;
    /// that call closes the bubble inside ShowInGameTutorialMessage.
    /// </summary>
    void ButtonWasClicked()
    {
        if (allowedObjectButton != null)
        {
            allowedObjectButton.onClick.RemoveListener(ButtonWasClicked);
            allowedObjectButton = null;
        }
        if (Game.I.state == GameStates.Garage && data.level().hasNextStep)
            StartCoroutine(garageNextFrame());
        else
        {
            if(data.level().currentStep.TutorialEvent == TutorialEventTypes.PreRace)
            {
                if (Game.I.state != GameStates.GameLoad || data.level().currentStep.TutorialEvent != TutorialEventTypes.Before_Start)
                {
                    if (data.level().hasNextStep)
                    {
                        StartCoroutine(showBeforeStart());
                        return;
                    }
                }
            }

            // Clearing PleaseIgnore makes the following close advance the step.
            if (data.level().hasNextStep)
                PleaseIgnore = false;

            CloseTutorialBubble();
        }
    }

    /// <summary>
    /// The toggle's value is ignored, and there is no PreRace branch here.
    /// </summary>
    void ToggleWasClicked(bool b)
    {
        if (allowedObjectToggle != null)
        {
            allowedObjectToggle.onValueChanged.RemoveListener(ToggleWasClicked);
            allowedObjectToggle = null;
        }
        if (Game.I.state == GameStates.Garage && data.level().hasNextStep) 
            StartCoroutine(garageNextFrame());
        else
        {
            CloseTutorialBubble();
        }
    }

    /// <summary>
    /// Example: a jump value of 5 sets stepIndex to 4, moves the level there, and calls JumpTag
    /// when TutorialSteps[5] is OnlyShownOnce; the message for the new position is requested a
    /// frame later. A value of 0 or less does nothing.
    /// </summary>
    public void CheckForSkippedStep()
    {
        if (data != null)
            if (data.level() != null)
                if (data.level().currentStep != null)
                    if (data.level().currentStep.InCaseOfSkippingJumpToElement > 0)
                    {
                        skip = true;
                        data.stepIndex = data.level().currentStep.InCaseOfSkippingJumpToElement - 1;
                        data.level().GoToStep(data.stepIndex);
                        if(data.level().TutorialSteps[data.stepIndex+1].OnlyShownOnce)
                        {
                            data.JumpTag();
                        }
                        StartCoroutine(garageNextFrame());
                    }
    }
    /// <summary>
    /// Waiting a frame keeps the follow-up message out of the click or event that triggered it.
    /// </summary>
    IEnumerator garageNextFrame()
    {
        yield return null;
        ShowInGameTutorialMessage(TutorialEventTypes.Any);
    }
    IEnumerator showBeforeStart()
    {
        yield return null;
        ShowInGameTutorialMessage(TutorialEventTypes.Before_Start);
    }

    /// <summary>
    /// Only buttons under a root "Canvas", or the "Trick1" button, get the UI hand; other buttons
    /// get the map hand, and toggles get the UI hand only under a root "Canvas".
    /// </summary>
    void checkHand()
    {
        // check for hands to display
        if (allowedObjectButton != null)
        {
            if (allowedObjectButton.transform.root.name == "Canvas" || allowedObjectButton.gameObject.name == "Trick1") // ui button
            {
                if (data.UITappingHand != null)
                {
                    if (uihand == null)
                        uihand = (GameObject)Instantiate(data.UITappingHand);
                    else
                        uihand.SetActive(true);
                    // These four buttons carry the hand as a child so it moves with them; others
                    // place it under the root canvas.
                    if (allowedObjectButton.gameObject.name == "Trick1" || allowedObjectButton.gameObject.name == "UPGRADE" || allowedObjectButton.gameObject.name == "RUSH" || allowedObjectButton.gameObject.name == "BackButton")
                    {
                        uihand.transform.SetParent(allowedObjectButton.transform, false);
                    }
                    else
                    {
                        uihand.transform.SetParent(allowedObjectButton.transform.root, false);
                    }

                    uihand.transform.localScale = data.level().currentStep.TappingHandScale * Vector3.one;
                    uihand.transform.position = allowedObjectButton.transform.position;
                    RectTransform myRect = uihand.GetComponent<RectTransform>();
                    if (myRect)
                    {
                        RectTransform buttonRect = allowedObjectButton.GetComponent<RectTransform>();
                        if (allowedObjectButton.gameObject.name != "Trick1")
                        {
                            // Centers the hand on the button whatever its pivot; example: a width
                            // of 200 with pivot x 0 shifts it right by 100.
                            myRect.anchoredPosition += new Vector2(buttonRect.sizeDelta.x * (0.5f - buttonRect.pivot.x), buttonRect.sizeDelta.y * (0.5f - buttonRect.pivot.y));
                        }
                        else
                        {
                            myRect.anchoredPosition = new Vector2(0,0);
                        }
                    }

                    if(allowedObjectButton.gameObject.name == "Trick1")
                    {
                        // Passing true keeps the hand's world position when it moves to the Trick1
                        // button's grandparent.
                        uihand.transform.SetParent(allowedObjectButton.transform.parent.parent, true);
                    }
                    uihand.transform.SetAsLastSibling();

                }
            }
            else
            {
                setMapHand();
            }
        }
        if (allowedObjectToggle != null)
        {
            if (allowedObjectToggle.transform.root.name == "Canvas")
            {

                if (data.UITappingHand != null)
                {
                    if (uihand == null)
                        uihand = (GameObject)Instantiate(data.UITappingHand);
                    else
                        uihand.SetActive(true);
                    uihand.transform.SetParent(allowedObjectToggle.transform.root, false);

                    uihand.transform.position = allowedObjectToggle.transform.position;
                    RectTransform myRect = uihand.GetComponent<RectTransform>();
                    if (myRect)
                    {
                        RectTransform buttonRect = allowedObjectToggle.GetComponent<RectTransform>();
                        myRect.anchoredPosition += new Vector2(buttonRect.sizeDelta.x * (0.5f - buttonRect.pivot.x), buttonRect.sizeDelta.y * (0.5f - buttonRect.pivot.y));
                    }
                    uihand.transform.SetAsLastSibling();
                }
            }
        }
    }

    /// <summary>
    /// Expects AllowedObject to be set; the hand is placed at its position and parented to it, so
    /// it follows the object.
    /// </summary>
    void setMapHand()
    {
        if (data.MapTappingHand != null)
        {
            if (maphand == null)
                maphand = (GameObject)Instantiate(data.MapTappingHand);
            else
                maphand.SetActive(true);

            maphand.transform.position = AllowedObject.transform.position;
            maphand.transform.SetParent(AllowedObject.transform);
        }
    }

    /// <summary>
    /// The skip flag is used up here, so only one garage visit keeps the data.
    /// </summary>
    public void MovingToGarage()
    {
        if (!dontResetOnGarage && data != null)
            data.Clear();
        dontResetOnGarage = false;
    }

    /// <summary>
    /// Returns false only in the tutorial campaign with data present, when the current step exists
    /// and is blocking, and when more steps remain, a bubble is open, or soonTM is still pending.
    /// </summary>
    public bool IsTutorialLevelOver()
    {
        // get's called from garage update to determine whether the user should be brought back to map
        if (!DataMaster.I || DataMaster.I.CurrentCampaign == null) // initialization fail safe
            return true;
        if(DataMaster.I.CurrentCampaign.ID != TutorialCampaignID) // no matter what, when we get here after tutorial, the campaign gets left
            return true;
        if (data == null || data.level() == null) // should not happen, missing tutorial level is bad, but not so bad, that we should bring the player back to map if we plan differently in garage
            return true;

        if (!data.level().hasSomeNextStep && o == null && !stillWaiting)
            return true;
        if (data.level().currentStep == null)
            return true;
        if (data.level().currentStep.NonBlocking)
            return true;

        return false;
    }

    /// <summary>
    /// Overwrites the leading entries of a with the step's prefill values, up to the shorter
    /// length; example: 3 values and a list of 2 replaces a[0] and a[1] only.
    /// </summary>
    public void CheckPrefill(List<int> a)
    {
        if(DataMaster.I != null && DataMaster.I.CurrentCampaign != null && DataMaster.I.CurrentCampaign.ID == TutorialCampaignID) // only prefil within tutorial campaign
        {
            if(data != null)
            {
                if (data.level() != null)
                {
                    if(data.level().currentStep != null)
                    {
                        if (data.level().currentStep.PrefillValues != null)
                        {
                            for (int i = 0; i < data.level().currentStep.PrefillValues.Length; i++)
                            {
                                if (a.Count > i)
                                {
                                    a[i] = data.level().currentStep.PrefillValues[i];
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    // event driven tutorial events
    public bool CheckTutorialSpecialEvent(TutorialEvent e)
    {
        // With no tutorial data, every special event reports as not done.
        if (data == null)
            return false;

        return data.DoneTutorialEvent(e);
    }
    public void SetTutorialSpecialEvent(TutorialEvent e)
    {
        if(data != null)
            data.SetTutorialEvent(e);
    }
    /// <summary>
    /// Each event is shown at most once, and it is marked done even when no message is found for
    /// it.
    /// </summary>
    public void TryShowTutorialSpecialEvent(TutorialEvent e)
    {
        if(data != null && !data.DoneTutorialEvent(e))
        {
            TutorialMessage msg = null;
            GameObject go = data.FindSpecialMessage(e, out msg);
            if(go != null)
            {
                CreateBubble(go, msg);
            }
            data.SetTutorialEvent(e);
        }
    }
}
