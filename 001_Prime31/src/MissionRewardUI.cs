/*
 * Shows mission reward buttons under target slots and, when a reward is claimed, grants it with a
 * particle effect, a HUD counter or a trick message, then closes the popup. InitReward parks a
 * reward's button under a slot, stores its amount, adds it to the missed list and raises
 * buttonCounter. For coin, fuel and gear, a Give method starts particles whose first amount change
 * starts the HUD counter; the counter's stop event lowers buttonCounter. Potato uses a trick
 * message whose stop event does the same. Once buttonCounter reaches zero the popup closes, and
 * pausing the app grants every reward still in missed and starts the close timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MissionRewardUI : MonoBehaviour
{
    //▪ VARIABLES :
    public static MissionRewardUI I;
    [SerializeField]
    public GameObject targets;
    [SerializeField]
    public List<RewardButton> buttons;
    [SerializeField]
    public List<RewardObject> rewards;
    [SerializeField]
    public Settings settings;
    /// <summary>
    /// Rewards shown by InitReward but not yet claimed, read by GiveMissedRewards when the app
    /// pauses.
    /// </summary>
    private List<Reward> missed;

    /// <summary>
    /// Number of shown rewards whose counter or message has not yet stopped; each stop handler
    /// lowers it by one.
    /// </summary>
    private int buttonCounter = 0;

    //▪ UNITY FUNCTIONS :
    private void Awake()
    {
        // Runs before the singleton check, so every instance gets its own list even when it
        // doesn't become I.
        Initialize();

        if( I == null )
        {
            I = this;
        }
    }

    private void Initialize()
    {
        missed = new List<Reward>();
    }

    private void OnApplicationPause(bool aApplicationPause)
    {
        // Only pausing grants rewards; resuming passes false and does nothing.
        if (aApplicationPause)
        {
            GiveMissedRewards();
            StartDestroyTimer();
        }
    }

    public void CoinCounterStop()
    {
        // Unsubscribes itself so one counter stop lowers buttonCounter once per subscription.
        UICounterHandler.OnCoinCounterStop -= CoinCounterStop;

        // Decrements before comparing: with two rewards shown the counter is 2, the first stop
        // leaves 1 and keeps the popup open, and the second leaves 0 and closes it.
        ClosePopup("COUNTER_STOP", --buttonCounter <= 0);
    }

    public void FuelCounterStop()
    {
        UICounterHandler.OnFuelCounterStop -= FuelCounterStop;

        ClosePopup("COUNTER_STOP", --buttonCounter <= 0);
    }

    public void GearCounterStop()
    {
        UICounterHandler.OnGearCounterStop -= GearCounterStop;

        ClosePopup("COUNTER_STOP", --buttonCounter <= 0);
    }

    public void MessageStop(string aIdentifier)
    {
        MessageSystem.OnMessageStop -= MessageStop;

        ClosePopup("MESSAGE_STOP", --buttonCounter <= 0);
    }

    public void InitReward(Reward aReward, Target aTarget, int aNumber, bool aShowHand = false)
    {
        RewardButton lRewardButton;

        // The target's enum value must be less than the number of slots, or nothing is shown or
        // counted.
        if (GetButton(aReward, out lRewardButton) && targets.transform.childCount > (int)aTarget)
        {
            // Slots are counted from the last child: with 3 children, Target1 (0) gives index 3 -
            // 0 - 1 = 2, the last child, and Target3 (2) gives child 0.
            int lTargetIndex = targets.transform.childCount - (int)aTarget;
            Transform lTargetChild = targets.transform.GetChild(lTargetIndex - 1);

            // Moves the container that holds both button states, keeping its local layout because
            // worldPositionStays is false.
            lRewardButton.buttonOn.transform.parent.SetParent(lTargetChild, false);
            lRewardButton.buttonOn.transform.parent.gameObject.SetActive(true);

            SetTappingHand(lRewardButton.buttonOn, aShowHand);
            SetReward(aReward, aNumber);
            SetButton(aReward, true);

            // Calling this twice for the same reward adds two entries and two counts, while each
            // Give call removes only one entry.
            missed.Add(aReward);
            ++buttonCounter;
        }
    }

    /// <summary>
    /// Returns true only when a hand was created; nothing is added for a null object or when
    /// aShowHand is false.
    /// </summary>
    private bool SetTappingHand(GameObject aObject, bool aShowHand = true)
    {
        if(aObject != null)
        {
            if(aShowHand == true)
            {
                GameObject lTappingHand = Instantiate(settings.handPrefab);
                lTappingHand.transform.SetParent(aObject.transform, false);
                lTappingHand.SetActive(true);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Only the first button with a matching reward is switched; true shows buttonOn and hides
    /// buttonOff.
    /// </summary>
    private bool SetButton(Reward aReward, bool aValue)
    {
        foreach (RewardButton lRewardButton in buttons)
        {
            if (lRewardButton.reward.Equals(aReward))
            {
                lRewardButton.buttonOff.SetActive(!aValue);
                lRewardButton.buttonOn.SetActive(aValue);

                return true;
            }
        }

        return false;
    }

    private bool GetButton(Reward aReward, out RewardButton oRewardButton)
    {
        oRewardButton = null;

        foreach (RewardButton lRewardButton in buttons)
        {
            if (lRewardButton.reward.Equals(aReward))
            {
                oRewardButton = lRewardButton;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the first matching entry, so duplicate rewards in the list after it are never used.
    /// </summary>
    public bool GetReward(Reward aReward, out RewardObject oRewardObject)
    {
        oRewardObject = null;

        foreach (RewardObject lRewardObject in rewards)
        {
            if (lRewardObject.reward.Equals(aReward))
            {
                oRewardObject = lRewardObject;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stores the amount that the Give methods later add to counters and show as "+N" text.
    /// </summary>
    public bool SetReward(Reward aReward, int aNumber)
    {
        foreach (RewardObject lRewardObject in rewards)
        {
            if (lRewardObject.reward.Equals(aReward))
            {
                lRewardObject.number = aNumber;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// An empty identifier or a false aValue leaves the popup open; otherwise the tutorial message
    /// is shown and the helper popup closes if one exists.
    /// </summary>
    private void ClosePopup(string aIdentifier, bool aValue = true)
    {
        if(string.IsNullOrEmpty(aIdentifier) == false)
        {
            if (aValue)
            {
                TutorialManager.I.ShowInGameTutorialMessage(TutorialEventTypes.Any, 0);

                if (MissionRewardHelper.I != null)
                {
                    MissionRewardHelper.I.ClosePopup();
                }
            }
        }
    }

    /// <summary>
    /// Text goes under buttonOff, which is the state visible after a reward has been claimed.
    /// </summary>
    private void ShowText(Reward aReward, string aText)
    {
        RewardButton lRewardButton;

        if (settings.textPrefab != null && GetButton(aReward, out lRewardButton))
        {
            GameObject lPopObject = lRewardButton.buttonOff;

            GameObject lPopText = Instantiate(settings.textPrefab);
            RewardText lRewardText = lPopText.GetComponent<RewardText>();

            lPopText.transform.SetParent(lPopObject.transform, false);

            lRewardText.ShowText(aText);
        }
    }

    /// <summary>
    /// Plays the box burst from the off button's world position, and only when the effect named in
    /// settings is found.
    /// </summary>
    public void BreakBox(Reward aReward)
    {
        RewardButton lRewardButton;

        if (GetButton(aReward, out lRewardButton))
        {
            if (UIParticleHandler.I.FindShuriken(settings.BoxShuriken))
            {
                ParticleController lParticleController;
                GameObject lOriginTarget = lRewardButton.buttonOff;
                GameObject lTarget = GameUIInformationDisplay.I.gearTarget;

                UIParticleHandler.I.InitShuriken(settings.BoxShuriken, "MapCamera", out lParticleController);
                lParticleController.SetOriginLocalPosition(lOriginTarget.transform.position);

                lParticleController.StartEmiter(0.0f, 2, true);
            }
        }
    }

    /// <summary>
    /// Requires both a reward entry and a button. The reward leaves missed before the effect
    /// lookup, so if the effect is not found nothing is granted and GiveMissedRewards will not try
    /// it again.
    /// </summary>
    public void GiveCoin()
    {
        RewardObject lRewardObject;
        RewardButton lRewardButton;

        if (GetReward(Reward.Coin, out lRewardObject))
        {
            if (GetButton(Reward.Coin, out lRewardButton))
            {
                missed.Remove(lRewardObject.reward);

                if (UIParticleHandler.I.FindShuriken(lRewardObject.shuriken))
                {
                    lRewardObject.origin = lRewardButton.buttonOff;
                    lRewardObject.target = GameUIInformationDisplay.I.coinTarget;

                    ParticleController lController;
                    UICounterHandler.Counter lCounter = UICounterHandler.Counter.Coin;

                    UIParticleHandler.I.InitShuriken(lRewardObject.shuriken, "MapCamera", out lController);
                    // Counting waits for the particles' first amount change; StartCoinCounter then
                    // unsubscribes itself.
                    lController.OnParticleAmountChanged += StartCoinCounter;

                    TryGiveValue(lRewardObject, lCounter, lController);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as GiveCoin, with particles flying to the fuel target and the fuel counter.
    /// </summary>
    public void GiveFuel()
    {
        RewardObject lRewardObject;
        RewardButton lRewardButton;

        if (GetReward(Reward.Fuel, out lRewardObject))
        {
            if (GetButton(Reward.Fuel, out lRewardButton))
            {
                missed.Remove(lRewardObject.reward);

                if (UIParticleHandler.I.FindShuriken(lRewardObject.shuriken))
                {
                    lRewardObject.origin = lRewardButton.buttonOff;
                    lRewardObject.target = GameUIInformationDisplay.I.fuelTarget;

                    ParticleController lController;
                    UICounterHandler.Counter lCounter = UICounterHandler.Counter.Fuel;

                    UIParticleHandler.I.InitShuriken(lRewardObject.shuriken, "MapCamera", out lController);
                    lController.OnParticleAmountChanged += StartFuelCounter;

                    TryGiveValue(lRewardObject, lCounter, lController);
                }
            }
        }
    }

    /// <summary>
    /// Same flow as GiveCoin, with particles flying to the gear target and the gear counter.
    /// </summary>
    public void GiveGear()
    {
        RewardObject lRewardObject;
        RewardButton lRewardButton;

        if (GetReward(Reward.Gear, out lRewardObject))
        {
            if (GetButton(Reward.Gear, out lRewardButton))
            {
                missed.Remove(lRewardObject.reward);

                if (UIParticleHandler.I.FindShuriken(lRewardObject.shuriken))
                {
                    lRewardObject.origin = lRewardButton.buttonOff;
                    lRewardObject.target = GameUIInformationDisplay.I.gearTarget;

                    ParticleController lController;
                    UICounterHandler.Counter lCounter = UICounterHandler.Counter.Gear;

                    UIParticleHandler.I.InitShuriken(lRewardObject.shuriken, "MapCamera", out lController);
                    lController.OnParticleAmountChanged += StartGearCounter;

                    TryGiveValue(lRewardObject, lCounter, lController);
                }
            }
        }
    }

    /// <summary>
    /// Returns false when either argument is null. Otherwise it breaks the box, shows the off
    /// button, adds the amount to the counter and aims the particles from origin to target. It then
    /// shows the text, sets the particle count and starts scaling and emitting. An amount of 50
    /// shows "+50" and sets TargetAmount to 50.
    /// </summary>
    private bool TryGiveValue(RewardObject aRewardObject, UICounterHandler.Counter aCounter, ParticleController aParticleController)
    {
        if(aRewardObject != null && aParticleController != null)
        {
            BreakBox(aRewardObject.reward);
            SetButton(aRewardObject.reward, false);

            GameObject lTarget = aRewardObject.target;
            GameObject lOrigin = aRewardObject.origin;

            UICounterHandler.I.AddNewAmount(aCounter, aRewardObject.number);

            aParticleController.SetOriginLocalPosition(lOrigin.transform.position);
            aParticleController.SetTargetLocalPosition(lTarget.transform.position);

            ShowText(aRewardObject.reward, "+" + aRewardObject.number.ToString());

            aParticleController.TargetAmount = aRewardObject.number;
            UICounterHandler.I.StartScaling(aCounter, 0.0f);

            aParticleController.StartEmiter(0.0f, 10, true);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts the coin HUD up by the particle target amount, then waits for the counter stop that
    /// lowers buttonCounter.
    /// </summary>
    private void StartCoinCounter(ParticleController aController)
    {
        aController.OnParticleAmountChanged -= StartCoinCounter;
        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Coin, aController.TargetAmount, 0.0f);
        UICounterHandler.OnCoinCounterStop += CoinCounterStop;
    }

    /// <summary>
    /// Fuel version of StartCoinCounter.
    /// </summary>
    private void StartFuelCounter(ParticleController aController)
    {
        aController.OnParticleAmountChanged -= StartFuelCounter;
        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Fuel, aController.TargetAmount, 0.0f);
        UICounterHandler.OnFuelCounterStop += FuelCounterStop;
    }

    /// <summary>
    /// Gear version of StartCoinCounter.
    /// </summary>
    private void StartGearCounter(ParticleController aController)
    {
        aController.OnParticleAmountChanged -= StartGearCounter;
        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Gear, aController.TargetAmount, 0.0f);
        UICounterHandler.OnGearCounterStop += GearCounterStop;
    }

    /// <summary>
    /// Needs the potato trick to exist and to be owned by the player; otherwise nothing happens and
    /// the reward stays in missed. No particles are used: the amount goes straight onto the owned
    /// trick, and the closing message's stop event lowers buttonCounter.
    /// </summary>
    public void GivePotato()
    {
        RewardObject lRewardObject;

        if (GetReward(Reward.Potato, out lRewardObject))
        {
            string lTrickId = "TRICK_POTATO";

            if (Delegator.I.TryGetTrickDataContainer().FindTrick(lTrickId) != null && DataMaster.I.GetOwnedTrickData(lTrickId) != null)
            {
                DataMaster.I.GetOwnedTrickData(lTrickId).AddValue(lRewardObject.number);
                string lValueText = string.Format("+{0}", lRewardObject.number);
                TrickVisuals lTrickVisuals = Delegator.I.TryGetTrickVisuals();

                MessageSystem.I.ShowRewardTrickMessage(lTrickVisuals.FindVisual(lTrickId).MessageID, lValueText);
                DataMaster.I.CurrentPlayer.SetRewardEvent(2);

                MessageSystem.OnMessageStop += MessageStop;

                SetButton(lRewardObject.reward, false);
                missed.Remove(lRewardObject.reward);

                BreakBox(lRewardObject.reward);
                // Restarts the close timer, so the popup also closes after destroyTime even if the
                // message never stops.
                StartDestroyTimer();
            }
        }
    }

    public void GiveMissedRewards()
    {
        // Iterates a copy because each Give method removes entries from missed, and changing a
        // list inside its own foreach throws.
        foreach (Reward lCurrentMissed in new List<Reward>(missed))
        {
            switch (lCurrentMissed)
            {
                case Reward.Coin:
                    GiveCoin();
                    break;
                case Reward.Fuel:
                    GiveFuel();
                    break;
                case Reward.Gear:
                    GiveGear();
                    break;
                case Reward.Potato:
                    GivePotato();
                    break;
                default:
                    break;
            }
        }
    }

    //▪ TIMER FUNCTIONS :
    public void StartDestroyTimer()
    {
        // The coroutine is started by name so it can be stopped by name; calling this again resets
        // the countdown.
        StopCoroutine("DestroyTimer");
        StartCoroutine("DestroyTimer", settings.destroyTime);
    }

    IEnumerator DestroyTimer(float aTime)
    {
        // The deadline uses scaled game time but is checked once per real second, so closing can
        // happen up to about a second after the deadline.
        float lTimerTime = Time.time + aTime;

        while(lTimerTime > Time.time)
        {
            yield return new WaitForSecondsRealtime(1.0f);
        }

        // Uses the default aValue of true, so the popup closes whatever buttonCounter holds.
        ClosePopup("CLOSE_TIMER");

        yield return null;
    }

    //▪ ENUMERATORIES :
    public enum Reward
    {
        /// <summary>
        /// GiveMissedRewards skips None.
        /// </summary>
        None,
        Coin,
        Fuel,
        Gear,
        Potato
    }

    /// <summary>
    /// Values act as offsets from the last slot child in InitReward.
    /// </summary>
    public enum Target
    {
        Target1,
        Target2,
        Target3
    }

    //▪ ARRAY CLASSES :
    [System.Serializable]
    public class RewardButton
    {
        public Reward reward;
        public GameObject buttonOn;
        public GameObject buttonOff;
    }

    [System.Serializable]
    public class RewardObject
    {
        /// <summary>
        /// number is set by SetReward, while origin and target are set by the Give methods just
        /// before particles start.
        /// </summary>
        [HideInInspector]
        public string typeID;
        [HideInInspector]
        public GameObject origin;
        [HideInInspector]
        public GameObject target;
        [HideInInspector]
        public int number;

        public Reward reward;
        /// <summary>
        /// Name of the particle effect looked up and started through UIParticleHandler.
        /// </summary>
        public string shuriken;
    }

    //▪ SIMPLE CLASSES :
    [System.Serializable]
    public class Settings
    {
        public GameObject textPrefab;
        public GameObject handPrefab;

        public string BoxShuriken;

        /// <summary>
        /// Seconds DestroyTimer waits before closing the popup.
        /// </summary>
        public float destroyTime;
    }
}
