/*
 * Holds one level's tutorial steps and a cursor into them. GoToStep clamps the requested index to
 * the last step, sets hasNextStep when another step directly follows, and calls CheckForNext to
 * set hasSomeNextStep when any later step is not ignored. currentStep falls back to
 * TutorialManager's dummyStep when there are no steps or the index is out of range.
 * FindTutorialMessage moves to a given index, then matches that step's trigger event.
 */
using UnityEngine;

public class TutorialLevelData : MonoBehaviour
{
    public TutorialStep[] TutorialSteps;

    public TutorialStep currentStep
    {
        get
        {
            if (TutorialSteps == null || TutorialSteps.Length <= TutorialStepIndex)
            {
                return TutorialManager.I.dummyStep;
            }

            return TutorialSteps[TutorialStepIndex];
        }
    }

    public int TutorialStepIndex { get; set; }

    public bool hasNextStep { get; set; }
    public bool hasSomeNextStep { get; set; }

	public void GoToNextStep()
	{
        GoToStep(TutorialStepIndex + 1);
	}

    public void GoToStep(int i)
    {
        hasNextStep = false;
        hasSomeNextStep = false;

        if (TutorialSteps == null)
        {
            TutorialStepIndex = 0;
            return;
        }

        // Clamping means 4 steps and i = 10 select index 3. An empty array gives -1, which leaves
        // TutorialStepIndex unchanged and both flags false.
        if (i >= TutorialSteps.Length)
        {
            i = TutorialSteps.Length - 1;
        }

        if (i >= 0)
        {
            if (TutorialSteps != null)
            {
                if (TutorialSteps.Length > i)
                {
                    TutorialStepIndex = i;

                    if (i + 1 < TutorialSteps.Length)
                    {
                        hasNextStep = true;
                        // A step with a successor clears the manager's PleaseIgnore flag, which
                        // TutorialData sets on last steps.
                        TutorialManager.I.PleaseIgnore = false;
                    }
                }
            }
            CheckForNext(i);
        }
    }

    /// <summary>
    /// With steps [a, b ignored, c], i = 0 finds c and sets the flag true, while i = 2 leaves it
    /// false.
    /// </summary>
    public void CheckForNext(int i, bool report = false)
    {
        hasSomeNextStep = false;
        if (TutorialSteps != null)
        {
            for (int j = i + 1; j < TutorialSteps.Length; j++)
            {
                if (!TutorialSteps[j].IsIgnored)
                {
                    hasSomeNextStep = true;
                }
            }

            if (i + 1 >= TutorialSteps.Length)
            {
                hasSomeNextStep = false;
            }
        }
    }

	public GameObject FindTutorialMessage(TutorialEventTypes eventType, out TutorialStep step, int stepIndex, int picks = 0)
	{
        GoToStep(stepIndex);
        GameObject ret = null;
        step = null;

        if (currentStep != null)
        {
            // A step matches its own event or Any, and After_1st_Pick or After_2nd_Pick match only
            // when picks is exactly 1 or 2.
            if (currentStep.TutorialEvent == eventType || currentStep.TutorialEvent == TutorialEventTypes.Any || (currentStep.TutorialEvent == TutorialEventTypes.After_1st_Pick && picks == 1) || (currentStep.TutorialEvent == TutorialEventTypes.After_2nd_Pick && picks == 2))
            {
                ret = currentStep.message.CustomPrefab;
                step = currentStep;
                if (!hasNextStep)
                {
                    // The flag is written onto the shared step object and is only set, not
                    // cleared, in this class.
                    step.LastStep = true;
                }
            }
        }

        return ret;
    }
}
