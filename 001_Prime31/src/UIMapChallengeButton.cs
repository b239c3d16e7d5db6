/*
 * Shows a challenge exclamation mark and an active-challenge glow, refreshing them on enable and
 * on each Delegator challenge-state event while enabled. OpenChallenges opens the browser and,
 * while the tutorial event is not yet set, sets it and sends one analytics event split by level
 * progress.
 */
using UnityEngine;

public class UIMapChallengeButton : MonoBehaviour {
    public GameObject ExclamationMark;
    public GameObject ActiveChallengeGlow;

    private void OnEnable() {
        // Sets the starting state here, since changes made while the object was disabled were not
        // heard.
        if(ExclamationMark) ExclamationMark.gameObject.SetActive(DataMaster.I.CurrentPlayer.ChallengeActivity);
        if(ActiveChallengeGlow) ActiveChallengeGlow.SetActive(DataMaster.I.HasActiveChallenge());
        Delegator.I.OnChallengeStateChange += onChallengeActivity;
    }

    private void OnDisable() {
        Delegator.I.OnChallengeStateChange -= onChallengeActivity;
    }

    void onChallengeActivity(bool v) {
        if(ExclamationMark) ExclamationMark.gameObject.SetActive(v);
        // The event value drives only the mark; the glow asks DataMaster again.
        if(ActiveChallengeGlow) ActiveChallengeGlow.SetActive(DataMaster.I.HasActiveChallenge());
    }

    public void OpenChallenges(bool isMultiplayer) {
        if (!TutorialManager.I.CheckTutorialSpecialEvent(TutorialEvent.ChallengeBrowser)) {
            TutorialManager.I.SetTutorialSpecialEvent(TutorialEvent.ChallengeBrowser);
            // Only more than six unlocked levels counts as after; exactly six is logged as
            // BeforeLevel6.
            if (DataMaster.I.CurrentPlayer.UnlockedLevels.Count > 6)
                AnalyticsHandler.I.TrySendToGameAnalytics("Challenges_V2:FirstTimeOpenChallengeBrowser:AfterLevel6", 1);
            else
                AnalyticsHandler.I.TrySendToGameAnalytics("Challenges_V2:FirstTimeOpenChallengeBrowser:BeforeLevel6", 1);
        }

        // The browser opens whether or not the analytics event was sent.
        UIHelper.OpenChallengeBrowser(isMultiplayer);
    }

}
