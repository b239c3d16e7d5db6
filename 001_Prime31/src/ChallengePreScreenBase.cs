/*
 * Runs the screen shown before a challenge race. When a challenge is set, it shows the fuel cost
 * and attempt state and decides whether the player may start, watch an ad for an extra try, or do
 * neither. Attempts are kept as a list of expiry ticks in PlayerAttempts: StartRace appends one,
 * attemptCDTimer counts down to the first, and onAttemptCountChanged moves the shared AttemptRoot
 * under whichever button root is shown. After StartRace, waitAutoStart waits for the delay and for
 * any blocking tutorial before starting the game. Delegator handlers are added in OnEnable and
 * removed in OnDisable.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public abstract class ChallengePreScreenBase : ChallengeUIPanelBase
{
    /// <summary>
    /// The time before the race will be autostarted.
    /// </summary>
    public float AutoStartDelay = 1f;
    public GameObject PreRacePanel;
    public GameObject SecondStartButton;
    public Animator RaceStartAnimator;
    public string PlayMusicAfterStart = "Race";
    public Text FuelCost;
    public Text ScoreText;
    public Text TextAboveStartButton;
    public string OpponentScoreFormat = "ID_CHALLENGE_SCORE_FORMAT{0}";
    protected abstract string ChallengeSuccess { get; }
    public GameObject OutOfAttemptsRoot;
    public GameObject StartButtonRoot;
    public GameObject DisabledButtonRoot;
    public GameObject AttemptRoot;
    public Text ChallengeAttemptsTimer;
    public Text ChallengeAttemptsCount;
    public string ChallengeAttempts = "Attempts {0}/{1}";
    [Tooltip("The player isn't allowed to attempt the challenge if less than the time the challenge takes, plus this safety margin, is left")]
    public float DisallowAttemptMargin;

    protected override void OnEnable()
    {
        base.OnEnable();

        // StartRace also runs when Delegator raises OnStartRaceAfterAd; OnDisable removes both
        // handlers so a disabled screen does not react.
        Delegator.I.OnGameStateChanged += checkGameState;
        Delegator.I.OnStartRaceAfterAd += StartRace;
    }

    protected void OnDisable()
    {
        Delegator.I.OnGameStateChanged -= checkGameState;
        Delegator.I.OnStartRaceAfterAd -= StartRace;
    }

    void Start()
    {
        // Picking stays off until waitAutoStart turns it on for Robin and TrackTor challenges.
        Game.I.playerCanPick = false;

        if (RaceStartAnimator != null)
        {
            RaceStartAnimator.SetBool("IsShown", false);
        }
    }

    void checkGameState()
    {
        if (Game.I.state == GameStates.GameOver)
        {
            gameOverText();
        }
    }

    /// <summary>
    /// Runs when the game reaches GameOver: it puts the translated ChallengeSuccess key above the
    /// button, hides the second start button and replays the animator from the start.
    /// </summary>
    void gameOverText()
    {
        TextAboveStartButton.text = Translation.Translate(ChallengeSuccess);
        SecondStartButton.SetActive(false);

        RaceStartAnimator.SetBool("IsShown", true);
        RaceStartAnimator.playbackTime = 0;
        RaceStartAnimator.gameObject.SetActive(true);
    }

    void resetPreScreen()
    {
        if (RaceStartAnimator != null)
        {
            RaceStartAnimator.SetBool("IsShown", false);
        }

        PreRacePanel.SetActive(true);
        SecondStartButton.SetActive(true);

        if (RaceStartAnimator != null)
        {
            RaceStartAnimator.playbackTime = 0;
            RaceStartAnimator.gameObject.SetActive(true);
        }
    }

    protected override void OnSetChallenge()
    {
        resetPreScreen();

        if (FuelCost)
        {
            FuelCost.text = Challenge.FuelCost.ToString();
        }

        ScoreText.text = Translation.Translate("CHALLENGE_SET_RESULT");
        TextAboveStartButton.text = Translation.Translate("CHALLENGE_SET_RESULT");

        // A limit of 0 means unlimited attempts, so the attempt display is hidden; otherwise the
        // countdown runs only while some attempt is still on cooldown.
        if (Challenge.AttemptLimit == 0 && AttemptRoot)
        {
            AttemptRoot.SetActive(false);
        }
        else if(Challenge.OwnerChallengeIndexer.PlayerAttempts.Count > 0)
        {
            StartCoroutine(attemptCDTimer());
        }

        trySetAttemptCountText();

        if (ChallengeAttemptsTimer)
        {
            ChallengeAttemptsTimer.gameObject.SetActive(Challenge.OwnerChallengeIndexer.PlayerAttempts.Count > 0);
        }

        // Runs last so the start, ad and disabled roots match the current count.
        onAttemptCountChanged();
    }

    /// <summary>
    /// Once a second, shows the time until PlayerAttempts[0] expires; StartRace appends entries, so
    /// the first one is the oldest. The loop ends only when the list is empty, and then it hides
    /// the timer.
    /// </summary>
    IEnumerator attemptCDTimer()
    {
        if(AttemptRoot)
        {
            AttemptRoot.SetActive(true);
        }

        while (0 < Challenge.OwnerChallengeIndexer.PlayerAttempts.Count)
        {
            long ticks = Challenge.OwnerChallengeIndexer.PlayerAttempts[0] - DataMaster.UtcNow.Ticks;

            if(ChallengeAttemptsTimer)
            {
                ChallengeAttemptsTimer.text = DataMaster.I.TimeSpanToText(new System.TimeSpan(ticks), true);
            }

            trySetAttemptCountText();

            // A change in count since the last check lays out the buttons again, for example after
            // onAdFinished removes an entry.
            if(attemptCount != Challenge.OwnerChallengeIndexer.PlayerAttempts.Count)
            {
                onAttemptCountChanged();
            }

            yield return new WaitForSeconds(1);
        }

        if (attemptCount != Challenge.OwnerChallengeIndexer.PlayerAttempts.Count)
        {
            onAttemptCountChanged();
        }

        if(ChallengeAttemptsTimer)
        {
            ChallengeAttemptsTimer.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Holds the count seen by the last onAttemptCountChanged, used to detect changes.
    /// </summary>
    int attemptCount = 0;

    void onAttemptCountChanged()
    {
        attemptCount = Challenge.OwnerChallengeIndexer.PlayerAttempts.Count;

        // Example with AttemptLimit 3: a count of 2 allows a start; a count of 3 does not, and
        // then the ad root is shown if an ad is available for CHALLENGE_ATTEMPT, otherwise the
        // disabled root. AttemptRoot moves under the shown root as its first child.
        bool startPossible = Challenge.AttemptLimit == 0 || attemptCount < Challenge.AttemptLimit;
        bool isAdAvailable = !startPossible && ShowAd.I.IsAdAvailableForGroup("CHALLENGE_ATTEMPT");

        if (OutOfAttemptsRoot)
        {
            OutOfAttemptsRoot.SetActive(isAdAvailable);

            if(isAdAvailable)
            {
                AttemptRoot.transform.SetParent(OutOfAttemptsRoot.transform, false);
                AttemptRoot.transform.SetAsFirstSibling();

                AnalyticsHandler.I.ProposedAd("CHALLENGE_ATTEMPT", string.Empty);
            }
        }

        if (StartButtonRoot)
        {
            StartButtonRoot.SetActive(startPossible);

            if(startPossible)
            {
                AttemptRoot.transform.SetParent(StartButtonRoot.transform, false);
                AttemptRoot.transform.SetAsFirstSibling();
            }
        }

        if(DisabledButtonRoot)
        {
            DisabledButtonRoot.SetActive(!startPossible && !isAdAvailable);

            if(!startPossible && !isAdAvailable)
            {
                AttemptRoot.transform.SetParent(DisabledButtonRoot.transform, false);
                AttemptRoot.transform.SetAsFirstSibling();
            }
        }
    }

    void trySetAttemptCountText()
    {
        if(ChallengeAttemptsCount)
        {
            // Shows attempts left over the limit, so a limit of 3 with 1 entry reads "2/3".
            ChallengeAttemptsCount.text = string.Format("{0}/{1}", Challenge.AttemptLimit - Challenge.OwnerChallengeIndexer.PlayerAttempts.Count, Challenge.AttemptLimit);
        }
    }

    /// <summary>
    /// Checks fuel, then attempts, then time left, in that order; too little fuel opens the fuel
    /// shop for the challenge's cost.
    /// </summary>
    public void TryStartRace()
    {
        if (DataMaster.I.CheckGasAmount(Challenge.FuelCost))
        {
            if (Challenge.AttemptLimit == 0 || Challenge.OwnerChallengeIndexer.PlayerAttempts.Count < Challenge.AttemptLimit)
            {
                if (PlayerHasEnoughTimeToTry())
                {
                    StartRace();
                }
                else
                {
                    Delegator.I.TryGivePopup("POPUP_INFO_MIN", "ID_TOO_LATE_TO_TRY");
                }
            }
            else
            {
                MasterAudio.PlaySound("select_negative_01");
            }
        }
        else
        {
            ShopManager.I.OpenFuelShop(1, Challenge.FuelCost);
        }
    }

    public void TryWatchAd()
    {
        if (PlayerHasEnoughTimeToTry())
        {
            TutorialManager.I.BlockEverything();
            ShowAd.I.TryShowAdForGroup("CHALLENGE_ATTEMPT", onAdFinished);
        }
        else
        {
            Delegator.I.TryGivePopup("POPUP_INFO_MIN", "ID_TOO_LATE_TO_TRY");
        }
    }

    private bool PlayerHasEnoughTimeToTry()
    {
        // Example: a MissionTime of 120 with a margin of 10 needs more than 130 seconds remaining.
        return Challenge.OwnerChallengeIndexer.RemainingTime.TotalSeconds > Challenge.MissionTime + DisallowAttemptMargin;
    }

    /// <summary>
    /// Releases the block set in TryWatchAd whatever the ad result. On success the oldest attempt
    /// is dropped and StartRace adds a new one, so the count ends unchanged but the player gets one
    /// extra race.
    /// </summary>
    void onAdFinished(bool value)
    {
        TutorialManager.I.ReleaseEverything();

        if(value)
        {
            if(Challenge.OwnerChallengeIndexer.PlayerAttempts.Count > 0)
            {
                Challenge.OwnerChallengeIndexer.PlayerAttempts.RemoveAt(0);
            }

            StartRace();
        }
    }

    public void StartRace()
    {
        // 600000000 ticks is one minute, so AttemptCooldown counts minutes; a value of 30 stores
        // now plus 18,000,000,000 ticks. No entry is stored when attempts are unlimited.
        if(Challenge.AttemptLimit != 0)
        {
            Challenge.OwnerChallengeIndexer.PlayerAttempts.Add(DataMaster.UtcNow.Ticks + Challenge.AttemptCooldown * 600000000L);
        }

        Challenge.OwnerChallengeIndexer.PlayerHasParticipated = true;

        PreRacePanel.SetActive(false);
        Delegator.I.TrySetInfoPanel(false);

        Delegator.I.PreScreenStartEvents();

        StartCoroutine(waitAutoStart());

        Delegator.I.RaceStartedSuccessfully();
    }

    /// <summary>
    /// Waits one frame before the Before_Start message, then AutoStartDelay seconds, then one frame
    /// at a time while a tutorial blocks. After that, Robin and TrackTor challenges let the player
    /// pick, and every other type calls SetGo(true).
    /// </summary>
    IEnumerator waitAutoStart()
    {
        yield return null;

        TutorialManager.I.ShowInGameTutorialMessage(TutorialEventTypes.Before_Start);

        yield return new WaitForSeconds(AutoStartDelay);

        while(TutorialManager.I.TutorialIsBlocking)
        {
            yield return null;
        }

        StartButtonPressed();

        if(Challenge is Challenge.Robin || Challenge is Challenge.TrackTor)
        {
            Game.I.playerCanPick = true;
        }
        else
        {
            Game.I.SetGo(true);
        }
    }

    public void StartButtonPressed()
    {
        MusicManager.I.PlayMusicByName(PlayMusicAfterStart);
        startButtonPressedEvent();
        TutorialManager.I.ShowInGameTutorialMessage(TutorialEventTypes.After_Start);
    }

    /// <summary>
    /// Subclasses can override what starting does; the default reports loading as done.
    /// </summary>
    protected virtual void startButtonPressedEvent()
    {
        Game.I.LoadingDone(true);
    }

    /// <summary>
    /// Acts only in GameOver: it moves this panel to first sibling, behind its siblings in UI draw
    /// order, and shows the animator's panel without the second start button.
    /// </summary>
    public void ShowGameOverBlockPanel()
    {
        if (Game.I.state == GameStates.GameOver)
        {
            transform.SetAsFirstSibling();

            if (SecondStartButton != null)
            {
                SecondStartButton.SetActive(false);
            }

            if (RaceStartAnimator != null)
            {
                RaceStartAnimator.SetBool("IsShown", true);
            }
        }
    }
}
