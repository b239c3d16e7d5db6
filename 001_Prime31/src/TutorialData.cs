/*
 * Tracks tutorial progress for the current player and serves the tutorial message for each game
 * event. Finished tutorial events are bits in the player's TutorialEvents value, and steps already
 * shown are kept per level as bitmasks in marked, stored as comma-separated integers in
 * TutorialProgress. Setup waits for the player-data-loaded callback, and until it finishes most
 * public methods return early. level() maps the 1-based DataMaster level to a TutorialLevels
 * entry, or to an empty dummy level, and resets stepIndex when the level changes.
 * FindTutorialMessage asks that level data for a matching step, marks one-time steps as shown one
 * frame later and falls back to a default bubble prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialData : MonoBehaviour
{
    public GameObject MapTappingHand;
    public GameObject UITappingHand;
    public GameObject PromptBubblePrefab;
	public GameObject TextBubblePrefab;

    public TutorialLevelData[] TutorialLevels;
    public TutorialMessage[] SpecialMessages;

    private TutorialLevelData dummyLevel;
    public GameObject DummyObjectPrefab;

    private bool tutorialDataReady = false;
    private int currentLevel = -1;
    private List<int> marked = new List<int>();

    public int stepIndex { get; set; }


    void Awake()
    {
        // Only subscribes here, because all setup needs the loaded player data.
        Delegator.onPlayerDataLoaded += onPlayerDataLoaded;
    }

	private void onPlayerDataLoaded()
	{
        // The PlayerPrefs copy replaces the player's value only when it is numerically larger, so
        // the two sets of bits are not merged.
        int eventPlayerPrefsBackup = PlayerPrefs.GetInt("TutorialEvents", 0);
        if (DataMaster.I.CurrentPlayer.TutorialEvents < eventPlayerPrefsBackup)
        {
            DataMaster.I.CurrentPlayer.TutorialEvents = eventPlayerPrefsBackup;
        }

        if (PromptBubblePrefab == null || TextBubblePrefab == null)
        {
            Debug.LogError("TutorialData is missing default prefabs. Brace for failure!");
        }

		// The added component has no steps of its own, so its currentStep falls back to
		// TutorialManager's dummyStep.
		dummyLevel = gameObject.AddComponent<TutorialLevelData>();
        stepIndex = 0;
		level(); //important to call then to set the variables
        readTutorial();

        // Set last, so the calls above run while the public guards still treat the data as not
        // ready.
        tutorialDataReady = true;
	}

    #region Standard TutorialEvent relevant functions
    public void SetTutorialEvent(TutorialEvent e)
    {
        if (!tutorialDataReady)
        {
            return;
        }
        // Each event owns one bit, so an event with value 3 sets bit 8; enum values must stay
        // below 32 to get distinct bits.
        DataMaster.I.CurrentPlayer.TutorialEvents |= 1 << (int)e;
    }

    public bool DoneTutorialEvent(TutorialEvent e)
    {
        if (!tutorialDataReady)
        {
            // Before setup, every event reports as done, so no tutorial is triggered for it.
            return true;
        }

        // True when the event's bit is set.
        return ((DataMaster.I.CurrentPlayer.TutorialEvents & (1 << (int)e)) == 0) == false;
    }
    #endregion

    public void Clear()
    {
        if (!tutorialDataReady)
        {
            return;
        }
        // GoToStep clamps int.MaxValue to the last step index, which moves the level to its final
        // step; stepIndex then takes that index.
        level().GoToStep(int.MaxValue);
        stepIndex = level().TutorialStepIndex;
    }

    public GameObject FindSpecialMessage(TutorialEvent e, out TutorialMessage om)
    {
        GameObject ret = null;
        om = null;

        if (!tutorialDataReady)
        {
            return ret;
        }

        // SpecialMessages is indexed directly by the event's enum value, and values past the
        // array's end return null.
        int i = (int)e;
        if (i < SpecialMessages.Length)
        {
            ret = SpecialMessages[i].CustomPrefab;
            om = SpecialMessages[i];

            // Without a custom prefab, hint prompts use the prompt bubble and every other message
            // type uses the text bubble.
            if (ret == null && om != null)
            {
                if (om.TutorialMessageType == TutorialMessageTypes.HintPrompt)
                {
                    ret = PromptBubblePrefab;
                }
                else
                {
                    ret = TextBubblePrefab;
                }
            }
        }

        return ret;
    }

	public GameObject FindTutorialMessage(TutorialEventTypes eventType, out TutorialMessage om, int picks = 0)
    {
        GameObject ret = null;
        om = null;
        TutorialStep step = null;

        if (!tutorialDataReady)
        {
            return ret;
        }

        // CurrentLevel is 1-based, so levels 1 to TutorialLevels.Length have tutorial data.
        if (DataMaster.I.CurrentLevel <= TutorialLevels.Length && DataMaster.I.CurrentLevel > 0)
        {
            if (level().currentStep != null)
            {
				// A Before_Start event that arrives while the current step accepts any event first
				// closes the open bubble and releases everything the manager holds.
				if (eventType == TutorialEventTypes.Before_Start && level().currentStep.TutorialEvent == TutorialEventTypes.Any)
				{
					TutorialManager.I.CloseTutorialBubble(false, false);
					TutorialManager.I.ReleaseEverything();
				}
                // The level data first moves its cursor to stepIndex and returns a step only when
                // that step's trigger matches this event or pick count.
                ret = level().FindTutorialMessage(eventType, out step, stepIndex, picks);

                if (step != null)
                {
                    if (!step.IsIgnored)
                    {
                        if (step.OnlyShownOnce)
                        {
                            // On level 5 after a race, the step counts as shown only once more
                            // than five levels are unlocked.
                            if (DataMaster.I.CurrentLevel == 5 && eventType == TutorialEventTypes.Post_Race)
                            {
                                if (DataMaster.I.CurrentPlayer.UnlockedLevels.Count > 5)
                                {
                                    StartCoroutine(tagStepShown(stepIndex));
                                }
                            }
                            else
                            {
                                StartCoroutine(tagStepShown(stepIndex));
                            }
                        }
                    }

                    om = step.message;

                    if (step.LastStep)
                    {
                        // The level data flags a step as LastStep when no step follows it.
                        TutorialManager.I.PleaseIgnore = true;
                    }
                }

                if (ret == null && om != null)
                {
                    if (om.TutorialMessageType == TutorialMessageTypes.HintPrompt)
                    {
                        ret = PromptBubblePrefab;
                    }
                    else
                    {
                        ret = TextBubblePrefab;
                    }
                }
            }
        }

		// Runs whenever the data is ready, whether or not a message was found.
		if (DataMaster.I.CurrentLevel == 6 && eventType == TutorialEventTypes.After_Start && DataMaster.I.CurrentPlayer.UnlockedLevels.Count < 7)
		{
            DataMaster.I.CurrentPlayer.CampMapCamPos = -3000f;
		}

        return ret;
    }

    public void JumpTag()
    {
        StartCoroutine(tagStepShown(stepIndex + 1)); //+ 1 here because we may have come for the okay before the shown event got there
    }

    /// <summary>
    /// Waits one frame and then sets bit i in the current level's mask. For example, with
    /// currentLevel 2 and marked [5], the list grows to [5,0,0], i = 3 makes it [5,0,8], and the
    /// saved text becomes "5,0,8".
    /// </summary>
    private IEnumerator tagStepShown(int i)
    {
        if (!tutorialDataReady)
        {
            yield break;
        }

        yield return null;

        // Pads marked with zero masks so that index currentLevel exists.
        while (marked.Count - 1 <= currentLevel)
        {
            marked.Add(0);
        }

        marked[currentLevel] |= 1 << i;
        writeTutorial();
    }

    public void GoToNextStep()
    {
        stepIndex++;
        setLevelStep();

        // Updates hasSomeNextStep, which is true only when a later step is not ignored.
        level().CheckForNext(stepIndex, true);
    }

    public void ResetStep()
    {
        stepIndex = 0;
        setLevelStep();
    }

    /// <summary>
    /// Pushes stepIndex into the current level's data. Outside the valid range, level() returns the
    /// dummy level, and only its hasSomeNextStep is cleared.
    /// </summary>
    private void setLevelStep()
    {
        if (currentLevel >= 0 && currentLevel < TutorialLevels.Length)
        {
            level().TutorialStepIndex = stepIndex;
        }
        else
        {
            level().hasSomeNextStep = false;
        }
    }

	/// <summary>
	/// A step counts as ignored when it is flagged as ignored, or when it is a one-time step whose
	/// bit is already set in this level's mask.
	/// </summary>
	public bool StepIsIgnored()
	{
		if (level().currentStep.IsIgnored)
		{
			return true;
		}
		if (level().currentStep.OnlyShownOnce)
		{
			while (marked.Count - 1 <= currentLevel)
			{
				marked.Add(0);
			}

            // On level 9 during play, the step keeps showing until the PickedCoin event is done,
            // even if it was shown before.
            if (DataMaster.I.CurrentLevel == 9 && !DoneTutorialEvent(TutorialEvent.PickedCoin) && Game.I.state == GameStates.GameLevel)
            {
                return false;
            }

			return (marked[currentLevel] & (1 << stepIndex)) != 0;
		}

		return false;
	}

    #region handling of internal data
    public TutorialLevelData level()
    {
        // The tracked index is CurrentLevel - 1. For example, CurrentLevel 3 gives index 2 and
        // returns TutorialLevels[2] when the array has more than two entries.
        if (currentLevel != DataMaster.I.CurrentLevel - 1)
        {
            TutorialManager.I.MinSelectionCount = 0;
            stepIndex = 0;
            // This must be assigned before setLevelStep, because setLevelStep calls level() again
            // and that nested call then sees no change and does not recurse further.
            currentLevel = DataMaster.I.CurrentLevel - 1;
            setLevelStep();
        }

        // Levels past the array go back to -1, so the next call sees a mismatch again and resets
        // the step state again.
        if (currentLevel >= TutorialLevels.Length)
        {
            currentLevel = -1;
            dummyLevel.TutorialStepIndex = 0; //necessary, hasSomeNextStep and hasNextStep are gonna be default false
            stepIndex = 0;
        }

        if (TutorialLevels != null)
        {
            if (currentLevel >= 0 && currentLevel < TutorialLevels.Length)
            {
                return TutorialLevels[currentLevel];
            }
            else
            {
                TutorialManager.I.MinSelectionCount = 0;
                stepIndex = 0;
                return dummyLevel;
            }
        }
        TutorialManager.I.MinSelectionCount = 0;
        stepIndex = 0;
        return dummyLevel;
    }

    public void readTutorial()
    {
        // Empty stored progress is replaced by "0", meaning one level with no steps shown. Text
        // such as "3,0,8" reads back as the masks [3,0,8].
        string tutorial = "0";

        if (DataMaster.I.CurrentPlayer.TutorialProgress.Length >= tutorial.Length)
        {
            tutorial = DataMaster.I.CurrentPlayer.TutorialProgress;
        }
        else
        {
            DataMaster.I.CurrentPlayer.TutorialProgress = tutorial;
        }

        string[] t = tutorial.Split(',');
        marked.Clear();
        foreach (string tag in t)
        {
            marked.Add(int.Parse(tag));
        }
    }

    /// <summary>
    /// Writes the reverse of readTutorial: the masks joined with commas and no trailing comma.
    /// </summary>
    public void writeTutorial()
    {
        if (!tutorialDataReady)
        {
            return;
        }

        string tutorial = string.Empty;
        for (int i = 0; i < marked.Count; i++)
        {
            tutorial = tutorial + marked[i].ToString();
            if (i < marked.Count - 1)
            {
                tutorial = tutorial + ",";
            }
        }

        DataMaster.I.CurrentPlayer.TutorialProgress = tutorial;
    }
    #endregion
}
