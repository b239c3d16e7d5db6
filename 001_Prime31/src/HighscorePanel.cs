/*
 * Shows a challenge's highscore list with reward-tier lines placed between rows, pooling row and
 * line objects under ElementRoot. When a challenge is set, a multiplayer challenge fetches scores
 * asynchronously behind a connecting popup, whose returned action is stored and invoked after
 * Refresh. A single-player challenge reads its scores directly and refreshes at once. Refresh
 * sorts the scores, sets up a reward line before each tier's first row, fills the rows, remembers
 * the local player's row and hides unused pooled objects, and CenterToPlayer then scrolls to that
 * row. LoadRace either returns to the challenge browser when the challenge has ended or opens the
 * pre-race screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(ToggleGroup))]
public class HighscorePanel : ChallengeUIPanelBase
{
    public HighscoreElement HighscorePrefab;
    public HighscoreListRewardLine LinePrefab;
    public Text ContinueText;

    public ScrollRect TScrollRect;
    public RectTransform ElementRoot;
    /// <summary>
    /// Assigned in Refresh when a row's PlayerID equals Highscore.LocalPlayerID; it is not cleared
    /// when no row matches.
    /// </summary>
    HighscoreElement playerElement;

    [Header("!ALERT! LOCAL GAMEOBJECT, NOT CREATED IN RUNTIME!")]
    public Transform HowToPlay;
    public HighscoreListRewardLine BestScoreReward;
    public Text BestScoreNameText;
    public Text BestScoreText;

    ToggleGroup toggleGroup;
    void Awake()
    {
        toggleGroup = gameObject.GetComponent<ToggleGroup>();
        toggleGroup.SetAllTogglesOff();

        if (!toggleGroup)
        {
            toggleGroup = gameObject.AddComponent<ToggleGroup>();
            toggleGroup.allowSwitchOff = false;
            toggleGroup.SetAllTogglesOff();
        }
    }

    /// <summary>
    /// Scrolls so the player's row sits near the middle of the viewport, where a vertical
    /// normalized position of 1 is the top. Example: row y -500, viewport height 400, content
    /// height 1200 and row height 100 give 1 - ((500 - 200) + 50) / (1200 - 400) = 0.5625, clamped
    /// to 0..1.
    /// </summary>
    public void CenterToPlayer()
    {
        if (playerElement == null || TScrollRect == null || ElementRoot == null)
            return;
        // Rebuilding first makes the positions and heights of freshly activated rows current
        // before they are read.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(ElementRoot);

        RectTransform elementRoot = playerElement.transform as RectTransform;
        var y = elementRoot.localPosition.y;

        var canvasHeight = ElementRoot.rect.height;
        var scrollRectH = TScrollRect.transform as RectTransform;
        var halfLocator = scrollRectH.rect.height / 2;

        var normalizedH = 1 - ( (Mathf.Abs(y) - halfLocator) + elementRoot.rect.height / 2 ) / (canvasHeight - scrollRectH.rect.height);
        normalizedH = Mathf.Clamp01(normalizedH);
        TScrollRect.normalizedPosition = new Vector2(TScrollRect.normalizedPosition.x, normalizedH);

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        toggleGroup.SetAllTogglesOff();
    }

    protected override void OnSetChallenge()
    {
        if (Challenge.IsMultiplayer)
        {
            retrieving = true;

            Challenge.TryGetHighscoresMultiplayer(onGotHighscores);
            // The returned action is kept and called after the fetched scores are shown;
            // cancelling goes back to the map and the challenge browser.
            onConnectionSuccess = UIHelper.OpenConnectingPopup(onConnectionCancel);
        }
        else
        {
            hls = Challenge.GetHighscores();
            int lastChildCount = ElementRoot.childCount;

            Refresh();
            // Centering runs only when Refresh created no new children.
            if (lastChildCount == ElementRoot.childCount)
                CenterToPlayer();
        }
    }

    void onConnectionCancel()
    {
        Delegator.I.TryLoadMapScene();
        UIHelper.OpenChallengeBrowser(Challenge.IsMultiplayer);
        gameObject.SetActive(false);
    }

    void Clear()
    {
        for (int i = 0; i < scoreElements.Count; i++)
            scoreElements[i].gameObject.SetActive(false);

        for (int i = 0; i < lineElements.Count; i++)
            lineElements[i].gameObject.SetActive(false);
    }

    public string TitleCompleted = "ID_CHALLENGE_OVER";
    public string StartRace = "ID_START";
    public string ClaimReward = "ID_CONTINUE";

    List<Highscore> hls = new List<Highscore>();
    List<HighscoreElement> scoreElements = new List<HighscoreElement>();
    List<HighscoreListRewardLine> lineElements = new List<HighscoreListRewardLine>();

    const float CHECK_INTERVAL = 0.2f;

    Delegator.Action onConnectionSuccess;
    bool retrieving = true;

    void onGotHighscores(Challenge chal)
    {
        // Results without names are ignored; in multiplayer the local ID is taken from the server
        // so that Refresh can find the player's row.
        if (chal.Names != null)
        {
            if(chal.IsMultiplayer)
                Highscore.LocalPlayerID = Connection.I.GetServerUserID;
            else
                chal.ChallengerID = hls.Find(o => o.PlayerID == chal.ChallengerID.PlayerID);

            onGotHighscores();
        }
    }

    void onGotHighscores()
    {
        hls = Challenge.GetHighscores();
        hls.Sort();
        Refresh();
        retrieving = false;

        Debug.Log("Retrieving scores was a success");

        onConnectionSuccess();
    }

    /// <summary>
    /// Polls every CHECK_INTERVAL seconds and calls onConnectionSuccess once data has finished
    /// loading and a current scene exists.
    /// </summary>
    IEnumerator waitForLevelLoad()
    {
        retrieving = true;
        while (retrieving)
        {
            yield return new WaitForSeconds(CHECK_INTERVAL);
            if (!DataMaster.I.IsLoading && Delegator.I.CurrentScene)
            {
                onConnectionSuccess();
                retrieving = false;
            }
        }
    }
    bool rewardClaiming;
    void Refresh()
    {
        hls.Sort();

        // check for reward claiming
        rewardClaiming = !Challenge.IsActive();
        // A challenge that is no longer active is in reward-claiming mode, and the title and
        // continue texts switch accordingly.
        if (rewardClaiming)
        {
            TimeRemaining.text = Translation.Translate(TitleCompleted);
        }
        if (ContinueText)
            ContinueText.text = rewardClaiming ? Translation.Translate(ClaimReward) :  Translation.Translate(StartRace);

        int currentRewardIndex = 0;
        int currentRewardPosition = 0;
        // Fill and move the used shit..
        for (int i = 0; i < hls.Count; i++)
        {
            if (currentRewardIndex < Challenge.Rewards.Length && currentRewardPosition <= i)
            {
                if (lineElements.Count <= currentRewardIndex)
                {
                    HighscoreListRewardLine line = GameObject.Instantiate(LinePrefab, ElementRoot, false) as HighscoreListRewardLine;
                    lineElements.Add(line);
                }
                lineElements[currentRewardIndex].Setup(Challenge.Rewards[currentRewardIndex], 3 - (currentRewardIndex), GetType());
                lineElements[currentRewardIndex].gameObject.SetActive(true);
                currentRewardPosition = Challenge.Rewards[currentRewardIndex].Position;
                currentRewardIndex++;
            }

            if (scoreElements.Count <= i)
            {
                HighscoreElement element = GameObject.Instantiate(HighscorePrefab, ElementRoot, false) as HighscoreElement;
                scoreElements.Add(element);
            }
            scoreElements[i].SetValues(hls[i], i + 1);

            if (hls[i].PlayerID == Highscore.LocalPlayerID)
                playerElement = scoreElements[i];

            scoreElements[i].gameObject.SetActive(true);
        }
        // Pooled rows and lines beyond this fill are hidden rather than destroyed.
        for (int i = hls.Count; i < scoreElements.Count; i++)
            scoreElements[i].gameObject.SetActive(false);

        for (int i = currentRewardIndex; i < lineElements.Count; i++)
            lineElements[i].gameObject.SetActive(false);

        // Keeps the how-to-play block below every pooled row and line.
        if (HowToPlay)
            HowToPlay.SetAsLastSibling();

        // The best-score reward line shows no stars.
        if (BestScoreReward && Challenge.BestScore != null)
            BestScoreReward.Setup(Challenge.BestScore, 0, GetType());

        Highscore bestScore = Challenge.GetBestScore();

        if (BestScoreNameText && BestScoreText)
        {
            // An empty name or a score of zero or less shows dashes.
            if (string.IsNullOrEmpty(bestScore.GetPlayerName) || bestScore.Score <= 0f)
            {
                BestScoreNameText.text = "-";
                BestScoreText.text = "-";
            }
            else
            {
                BestScoreNameText.text = bestScore.GetPlayerName;
                BestScoreText.text = bestScore.GetScoreText();
            }
        }
    }

    /// <summary>
    /// An ended challenge returns to the browser. Otherwise the challenge is loaded only when its
    /// level type is current and no scene is loaded, and the pre-race screen opens either way.
    /// </summary>
    public void LoadRace()
    {
        if (!Challenge.IsActive())
        {
            gameObject.SetActive(false);
            UIHelper.OpenChallengeBrowser(Challenge.IsMultiplayer);
        }
        else
        {
            if (DataMaster.I.CurrentLevelType == Challenge.GetLevelType() && !Delegator.I.CurrentScene)
                Game.I.LoadChallenge(Challenge, null);
            UIHelper.LoadChallengePreScreen(Challenge);
            gameObject.SetActive(false);
        }
    }
}
