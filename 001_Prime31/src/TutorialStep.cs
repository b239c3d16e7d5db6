/*
 * Serializable settings for one tutorial step. TutorialLevelData matches its trigger event, and
 * TutorialData checks IsIgnored and OnlyShownOnce. LastStep is set at runtime when no step follows
 * it.
 */
using UnityEngine;

[System.Serializable]
public class TutorialStep
{
    public bool IsIgnored;
    public bool OnlyShownOnce;
    public string OnlyAllowedButtonName;
    public int OnlyAllowedOrbIndex = -1;
    public int MinSelectionCount;

    public TutorialEventTypes TutorialEvent;
    public TutorialMessage message;
    public GameObject[] ForcedOrbs;
    public int[] PrefillValues; //set the guaranteed Resistance on certain orbs
    public bool ShowTappingHand;
    public float TappingHandScale = 1f;
    public int InCaseOfSkippingJumpToElement;
    public bool NonBlocking;

    public bool LastStep { get; set; }
}
