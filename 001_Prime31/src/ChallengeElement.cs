/*
 * Drives one challenge card in the challenge browser. Setup binds a Challenge and a close
 * callback. It sets the lock, button, reward, star and countdown visuals by comparing the
 * challenge's unlock state and its start and end ticks with DataMaster.UtcNow, and ends with the
 * subclass hook PostSetup. While the card is enabled, updateTimer rewrites the countdown every
 * TimeUpdateInterval seconds and asks the browser to refresh when the running state flips or the
 * end has passed. A click plays a sound and either refuses or closes the panel and loads the
 * challenge; each subclass only checks or decorates its challenge type.
 */
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;
public abstract class ChallengeElement : MonoBehaviour
{
    public Challenge _Challenge
    {
        get; set;
    }
    [SoundGroup]
    public string OnOpenSound = "select_01";
    [SoundGroup]
    public string OnLockedSound = "select_negative_01";

    public GameObject ClockGameObject;

    public List<GameObject> LockGameObjects = new List<GameObject>();

    public List<GameObject> ActiveGameObjects = new List<GameObject>();

    /// <summary>
    /// Each of these keys is translated and then used as a string.Format pattern with one argument
    /// at {0}.
    /// </summary>
    public string UnlocksAtLevelTranslation = "EVENT_GENERIC_UNLOCKS_AT_{0}";
    /// <summary>
    /// Holds the translated pattern for DurationText, either EndsInTranslation or
    /// StartsInTranslation, so updateTimer can reuse it on every tick without translating again.
    /// </summary>
    private string durationTranslation;
    public string EndsInTranslation = "EVENT_GENERIC_ENDS_IN_TEXT_{0}";
    public string StartsInTranslation = "EVENT_GENERIC_STARTS_IN_TEXT_{0}";

    public abstract void PostSetup();

    public List<GameObject> PlayerRankingStars = new List<GameObject>();

    public HighscoreListRewardLine RewardElement;

    public Text TextRef;

    public Text FuelCostText;

    public Text DurationText;

    public Delegator.Action DisablePanel;

    public Image PreviewImage;

    private HowToPopup howto;
    /// <summary>
    /// Starts true, so a challenge that is already running at the first Setup does not pass the
    /// setter's change check; that is why Setup translates durationTranslation itself.
    /// </summary>
    private bool challengeIsRunning = true;

    public float TimeUpdateInterval = 1f;

    /// <summary>
    /// Stays true until Setup finishes and becomes true again in OnDisable, so the running-state
    /// flip caused by Setup itself never refreshes the browser; only flips seen by updateTimer do.
    /// </summary>
    private bool firstInit = true;

    public Animation TextStopWatchAnimation;
    private Vector3 defTextStopWatchAnimationScale;

    public GameObject NormalButton;
    public GameObject ClosedButton;
    public GameObject LockedButton;

    public TooltipCaller LockedTooltipCaller;
    public string LockedTooltipTranslationID = "CHALLENGE_CARD_BUTTON_LOCKED_TOOLTIP";

    public TooltipCaller ClosedTooltipCaller;
    public string ClosedTooltipTranslationID = "CHALLENGE_CARD_BUTTON_CLOSED_TOOLTIP";

    private string lockedTooltipCaller()
    {
        return string.Format(Translation.Translate(LockedTooltipTranslationID), _Challenge.UnlockedAtLevel);
    }

    /// <summary>
    /// Builds the time until the start as StartTime minus now in ticks, shown when the card offers
    /// the closed button.
    /// </summary>
    private string closedTooltipCaller()
    {
        return string.Format(Translation.Translate(ClosedTooltipTranslationID),
            DataMaster.I.TimeSpanToText(new System.TimeSpan(_Challenge.StartTime - DataMaster.UtcNow.Ticks), true));
    }

    public bool ChallengeIsRunning
    {
        get
        {
            return challengeIsRunning;
        }
        set
        {
            // Acts only on a real change: it picks the matching pattern again and, once the first
            // Setup is done, rebuilds the whole browser.
            if (challengeIsRunning != value)
            {
                durationTranslation = Translation.Translate(value ? EndsInTranslation : StartsInTranslation);

                if (!firstInit)
                {
                    ChallengeBrowser.RefreshChallengeBrowser();
                }
            }

            challengeIsRunning = value;
        }
    }

    /// <summary>
    /// Stores the stopwatch's resting scale so setClockAnimationState can restore it after the
    /// animation has changed it, and hooks the tooltip callbacks so their text is built with the
    /// current time when shown.
    /// </summary>
    private void Awake()
    {
        if (TextStopWatchAnimation)
        {
            defTextStopWatchAnimationScale = TextStopWatchAnimation.gameObject.transform.localScale;
        }

        if (LockedTooltipCaller)
        {
            LockedTooltipCaller.OnGetTooltipTranslation = lockedTooltipCaller;
        }

        if (ClosedTooltipCaller)
        {
            ClosedTooltipCaller.OnGetTooltipTranslation = closedTooltipCaller;
        }
    }

    private void OnDisable()
    {
        // The next Setup after the card is enabled again counts as a first setup.
        firstInit = true;

        if (howto)
        {
            howto.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Each enable starts a new countdown coroutine; it waits one interval before its first
        // update, and Setup's own text covers that gap.
        StartCoroutine(updateTimer());
    }

    /// <summary>
    /// Stores the challenge and callback first, then returns false only for a null challenge, which
    /// ChallengeListUI answers by hiding the card; every other path ends with PostSetup and returns
    /// true.
    /// </summary>
    public bool Setup(Challenge chal, Delegator.Action act)
    {
        DisablePanel = act;
        _Challenge = chal;

        if (FuelCostText && _Challenge != null)
        {
            FuelCostText.text = _Challenge.FuelCost.ToString();
        }

        if (_Challenge == null)
        {
            return false;
        }

        // Running means strictly between StartTime and EndTime in ticks; a moment exactly at
        // either bound counts as not running.
        ChallengeIsRunning = DataMaster.UtcNow.Ticks > _Challenge.StartTime && DataMaster.UtcNow.Ticks < _Challenge.EndTime;

        if (RewardElement)
        {
            // Only the first reward is shown; with no rewards the reward line is hidden.
            if (0 < _Challenge.Rewards.Length)
            {
                RewardElement.Setup(_Challenge.Rewards[0], 3, GetType());
            }
            else
            {
                RewardElement.gameObject.SetActive(false);
            }
        }

        if (TextRef)
        {
            TextRef.text = Translation.Translate(_Challenge.Name);
        }

        if (LockGameObjects != null)
        {
            LockGameObjects.ForEach(o =>
            {
                if (o)
                {
                    o.SetActive(!_Challenge.IsUnlocked);
                }
            });
        }

        if (ActiveGameObjects != null)
        {
            ActiveGameObjects.ForEach(o =>
            {
                if (o)
                {
                    o.SetActive(_Challenge.IsUnlocked);
                }
            });
        }

        if (ClockGameObject)
        {
            ClockGameObject.SetActive(_Challenge.IsUnlocked);
        }

        // Unlocked cards count down to the end while running and to the start otherwise; locked
        // cards show the unlock level instead.
        if (_Challenge.IsUnlocked)
        {
            durationTranslation = Translation.Translate(challengeIsRunning ? EndsInTranslation : StartsInTranslation);

            if (DurationText)
            {
                if (challengeIsRunning)
                {
                    DurationText.text = string.Format(durationTranslation, DataMaster.I.TimeSpanToText(new System.TimeSpan(_Challenge.EndTime - DataMaster.UtcNow.Ticks), true));
                }
                else
                {
                    DurationText.text = string.Format(durationTranslation, DataMaster.I.TimeSpanToText(new System.TimeSpan(_Challenge.StartTime - DataMaster.UtcNow.Ticks), true));
                }
            }
        }
        else
        {
            if (DurationText)
            {
                DurationText.text = string.Format(Translation.Translate(UnlocksAtLevelTranslation), _Challenge.UnlockedAtLevel);
            }
        }

        firstInit = false;

        // When all three buttons exist, exactly one is active: normal when unlocked and IsActive,
        // closed when unlocked but not active, locked when not unlocked.
        if (NormalButton)
        {
            NormalButton.SetActive(_Challenge.IsUnlocked && _Challenge.IsActive());
        }

        if (ClosedButton)
        {
            ClosedButton.SetActive(_Challenge.IsUnlocked && !_Challenge.IsActive());
        }

        if (LockedButton)
        {
            LockedButton.SetActive(!_Challenge.IsUnlocked);
        }

        if (!_Challenge.IsMultiplayer)
        {
            int Index = _Challenge.GetPlayerIndexByID(Highscore.LocalPlayerID);
            int Stars = _Challenge.GetStarCount(Index);

            // Star i is shown when i <= Stars, so a count of 2 lights stars 0, 1 and 2, three in
            // all, and a count of 0 still lights the first.
            for (int i = 0; i < PlayerRankingStars.Count; ++i)
            {
                PlayerRankingStars[i].SetActive(i <= Stars);
            }
        }

        setClockAnimationState();

        PostSetup();

        return true;
    }

    /// <summary>
    /// The stopwatch rests at its stored scale while the challenge is active with more than one
    /// hour (TimeSpan.TicksPerHour) left; in the last hour, or when not active, it animates.
    /// </summary>
    private void setClockAnimationState()
    {
        if (TextStopWatchAnimation == null)
        {
            return;
        }

        if (_Challenge.IsActive() && _Challenge.EndTime - DataMaster.UtcNow.Ticks > System.TimeSpan.TicksPerHour)
        {
            TextStopWatchAnimation.transform.localScale = defTextStopWatchAnimationScale;
            TextStopWatchAnimation.enabled = false;
        }
        else
        {
            TextStopWatchAnimation.enabled = true;
        }
    }

    /// <summary>
    /// Loops only while a DurationText exists and the challenge is unlocked, so locked cards never
    /// update.
    /// </summary>
    IEnumerator updateTimer()
    {
        float lastActivated = Time.time;

        yield return new WaitForSeconds(TimeUpdateInterval);

        while (DurationText && _Challenge.IsUnlocked)
        {
            ChallengeIsRunning = DataMaster.UtcNow.Ticks > _Challenge.StartTime && DataMaster.UtcNow.Ticks < _Challenge.EndTime;

            if (!gameObject.activeSelf)
            {
                yield break;
            }

            // Once EndTime has passed and at least 5 seconds have gone by since this coroutine
            // began, the browser is refreshed and the loop ends; before those 5 seconds the card
            // keeps updating.
            if (DataMaster.UtcNow.Ticks > _Challenge.EndTime && (Time.time - lastActivated >= 5))
            {
                ChallengeBrowser.RefreshChallengeBrowser();

                yield break;
            }

            setClockAnimationState();

            if (challengeIsRunning)
            {
                DurationText.text = string.Format(durationTranslation, DataMaster.I.TimeSpanToText(new System.TimeSpan(_Challenge.EndTime - DataMaster.UtcNow.Ticks), true));
            }
            else
            {
                DurationText.text = string.Format(durationTranslation, DataMaster.I.TimeSpanToText(new System.TimeSpan(_Challenge.StartTime - DataMaster.UtcNow.Ticks), true));
            }

            yield return new WaitForSeconds(TimeUpdateInterval);
        }
    }

    public void OnHowToClicked()
    {
        howto = UIHelper.LoadChallengeHowTo(_Challenge);
    }

    /// <summary>
    /// Refuses with the locked sound when there is no challenge, when it has not started yet or
    /// when it is locked; an ended challenge is not checked here.
    /// </summary>
    public void OnChallengeClicked()
    {
        if (_Challenge == null)
        {
            Debug.LogError("Challenge was null.");
            MasterAudio.PlaySound(OnLockedSound);
            return;
        }

        if (_Challenge.StartTime > DataMaster.UtcNow.Ticks || !_Challenge.IsUnlocked)
        {
            MasterAudio.PlaySound(OnLockedSound);
            return;
        }

        MasterAudio.PlaySound(OnOpenSound);

        if (DisablePanel != null)
        {
            DisablePanel();
        }

        LoadChallenge();
    }

    /// <summary>
    /// Records the challenge as DataMaster's selection, asks Game to load it with a callback that
    /// opens the rival list, then hides this card.
    /// </summary>
    public void LoadChallenge()
    {
        DataMaster.I.SelectedChallenge = _Challenge;

        Game.I.LoadChallenge(_Challenge, () => { 
            UIHelper.LoadChallengeRivalList(_Challenge);
        });

        gameObject.SetActive(false);
    }
}

public class ChallengeElementBoatDistance : ChallengeElement
{
    public override void PostSetup()
    {
        if (!(_Challenge is ChalBoatDistance))
        {
            Debug.LogError("Not a boat challenge, wtf dude.");
        }
    }
}

public class ChallengeElementBurnout : ChallengeElement
{
    /// <summary>
    /// For a burnout challenge, shows the unlocked image of its SelectedVehicleID as the preview;
    /// any other type only logs an error.
    /// </summary>
    public override void PostSetup()
    {
        if (_Challenge is ChalDunsBurnout)
        {
            ((ChalDunsBurnout)_Challenge).IsCarAllowed(DataMaster.I.CurrentPlayer.SelectedCarID);

            Sprite img = Delegator.I.TryGetCarContainer().GetCarUnlockedImage(((ChalDunsBurnout)_Challenge).SelectedVehicleID);

            if (PreviewImage)
            {
                PreviewImage.sprite = img;
            }
        }
        else
        {
            Debug.LogError("Not a burnout challenge, wtf dude.");
        }
    }
}

public class ChallengeElementRobinTimed : ChallengeElement
{
    public override void PostSetup()
    {
        if (!(_Challenge is ChalRobinTimed))
        {
            Debug.LogError("Not a robin challenge, wtf dude.");
        }
    }
}

public class ChallengeElementTrackTorTimed : ChallengeElement
{
    public override void PostSetup()
    {
        if (!(_Challenge is ChalTrackTorTimed))
        {
            Debug.LogError("Not a Track-Tor challenge, wtf dude.");
        }
    }
}
