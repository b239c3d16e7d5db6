/*
 * Static entry point for granting rewards by Reward kind. Coins, fuel and gears are shown as UI
 * particles flying from an origin object to a HUD target, followed by a counter animation. Tricks
 * add to the player's owned trick data and show a message. One static OnAwarded callback gets
 * false as soon as giving fails, or true later when the counter or message stops. Each event
 * handler removes itself once it fires. Callers are expected to run Validate first.
 */
using System;
using UnityEngine;

/* 
 * Purpose:
 * General system for rewarding player with various resources. Possible
 * to monitorize a reward callback via action OnAwarded.
 * 
 * 
 * Create reward data with type and other necessary fields.
 * 'origin' field is an object used as a starting point for visual sequence.
 * 'target' field is an object used as a end point for visual sequence.
 * 'amount' field is used to determine the amount of entitiy to give.
 * 
 * After forming data, call validate via GeneralRewarder.Validate and if ready, awark proceed with GeneralRewarder.TryGiveReward.
 * Optionally, use GeneralRewarder.TryGiveReward with an action interface as a type of <bool> where current done state is revealed.
 * 
 * */
public class GeneralRewarder : MonoBehaviour
{
    /// <summary>
    /// A local generic delegate that hides System.Action&lt;T&gt; inside this class.
    /// </summary>
    public delegate void Action<T1>(T1 a1);
    /// <summary>
    /// Holds only one callback at a time. Each call to the overload that takes an action replaces
    /// it, while the one-argument overload leaves the previous callback in place to be invoked
    /// again.
    /// </summary>
    private static Action<bool> OnAwarded;

    public enum Reward
    {
        None,
        Coin,
        Fuel,
        Gear,
        Heat,
        Piano,
        Potato,
    }

    [System.Serializable]
    public class GeneralReward
    {
        public string typeID;
        public GameObject target;
        public GameObject origin;
        public Reward reward;
        public int amount;
    }




    //AWARD
    //=========================================================================
    public static void CounterStop()
    {

        UICounterHandler.OnCoinCounterStop -= CounterStop;
        UICounterHandler.OnFuelCounterStop -= CounterStop;
        UICounterHandler.OnGearCounterStop -= CounterStop;

        if (OnAwarded != null)
            OnAwarded(true);
    }

    /// <summary>
    /// Only reports failure: a true argument means the reward was not given, and a false argument
    /// does nothing.
    /// </summary>
    public static void GeneralFail(bool aValue)
    {
        if (OnAwarded != null)
        {
            if (aValue)
                OnAwarded(false);
        }
    }

    /// <summary>
    /// The identifier is ignored, so the first message stop of any kind after subscription
    /// completes the reward.
    /// </summary>
    public static void MessageStop(string aIdentifier)
    {
        MessageSystem.OnMessageStop -= MessageStop;

        if (OnAwarded != null)
            OnAwarded(true);
    }

    //ENDREWARD
    //=========================================================================




    public static bool TryGiveReward(GeneralReward aGeneralReward, Action<bool> aAction)
    {
        OnAwarded = aAction;

        return TryGiveReward(aGeneralReward);
    }

    /// <summary>
    /// A null reward or Reward.None leaves result false and is reported as a failure.
    /// </summary>
    public static bool TryGiveReward(GeneralReward aGeneralReward)
    {
        bool result = false;

        if (aGeneralReward != null)
        {
            switch (aGeneralReward.reward)
            {
                case Reward.Gear:
                    result = TryGiveGears(aGeneralReward);
                    break;
                case Reward.Coin:
                    result = TryGiveCoins(aGeneralReward);
                    break;
                case Reward.Fuel:
                    result = TryGiveFuel(aGeneralReward);
                    break;
                case Reward.Potato:
                    result = TryGivePotato(aGeneralReward);
                    break;
                case Reward.Heat:
                    result = TryGiveHeat(aGeneralReward);
                    break;
                case Reward.Piano:
                    result = TryGivePiano(aGeneralReward);
                    break;
            }
        }

        // Failures are reported at once. On success the true callback arrives later, through
        // CounterStop or MessageStop.
        GeneralFail(!result);
        return result;
    }

    /// <summary>
    /// Coins, fuel and gears follow the same pattern and differ only in effect id, HUD target,
    /// counter and start handler. If the named particle effect is missing, nothing is given and the
    /// call returns false.
    /// </summary>
    private static bool TryGiveGears(GeneralReward aGeneralReward)
    {
        aGeneralReward.typeID = "GEAR_SPINNER_REWARD";

        bool result = false;

        if (UIParticleHandler.I.FindShuriken(aGeneralReward.typeID))
        {

            //GET TARGET
            aGeneralReward.target = GameUIInformationDisplay.I.gearTarget;

            //START REWARD SYSTEM
            ParticleController controller;
            UICounterHandler.Counter counter = UICounterHandler.Counter.Gear;

            UIParticleHandler.I.InitShuriken(aGeneralReward.typeID, "MapCamera", out controller);
            // The handler is attached before emission starts, so the first change in particle
            // amount starts the counter.
            controller.OnParticleAmountChanged += StartGearCounter;

            result = TryGiveValue(aGeneralReward, counter, controller);
        }

        return result;
    }

    private static bool TryGiveCoins(GeneralReward aGeneralReward)
    {
        aGeneralReward.typeID = "COIN_SPINNER_REWARD";

        bool result = false;

        if (UIParticleHandler.I.FindShuriken(aGeneralReward.typeID))
        {

            //GET TARGET
            aGeneralReward.target = GameUIInformationDisplay.I.coinTarget;

            //START REWARD SYSTEM
            ParticleController controller;
            UICounterHandler.Counter counter = UICounterHandler.Counter.Coin;

            UIParticleHandler.I.InitShuriken(aGeneralReward.typeID, "MapCamera", out controller);
            controller.OnParticleAmountChanged += StartCoinCounter;

            result = TryGiveValue(aGeneralReward, counter, controller);
        }

        return result;
    }

    private static bool TryGiveFuel(GeneralReward aGeneralReward)
    {
        aGeneralReward.typeID = "FUEL_SPINNER_REWARD";

        bool result = false;

        if (UIParticleHandler.I.FindShuriken(aGeneralReward.typeID))
        {

            //GET TARGET
            aGeneralReward.target = GameUIInformationDisplay.I.fuelTarget;

            //START REWARD SYSTEM
            ParticleController controller;
            UICounterHandler.Counter counter = UICounterHandler.Counter.Fuel;

            UIParticleHandler.I.InitShuriken(aGeneralReward.typeID, "MapCamera", out controller);
            controller.OnParticleAmountChanged += StartFuelCounter;

            result = TryGiveValue(aGeneralReward, counter, controller);
        }

        return result;
    }

    /// <summary>
    /// Without an origin there is nothing to animate from. The amount is then passed to the counter
    /// directly, the handler is reset and the emitter is quit. It still returns false, so the
    /// caller reports a failure.
    /// </summary>
    private static bool HasOrigin(UICounterHandler.Counter aCounter, GeneralReward aGeneralReward, ParticleController aParticleController)
    {
        if (aGeneralReward.origin)
            return true;
        else
        {
            UICounterHandler.I.AddNewAmount(aCounter, aGeneralReward.amount);
            UICounterHandler.I.ResetHandler();
            aParticleController.QuitEmiter(true);
            return false;
        }
    }

    /// <summary>
    /// Hands the amount to the counter, aims the particles from the origin to the target, sets the
    /// particle TargetAmount, and starts scaling and emission. It returns true only when every step
    /// has run.
    /// </summary>
    private static bool TryGiveValue(GeneralReward aGeneralReward, UICounterHandler.Counter aCounter, ParticleController aParticleController)
    {
        if (aGeneralReward != null)
        {
            if (aParticleController != null)
            {
                if (HasOrigin(aCounter, aGeneralReward, aParticleController))
                {
                    var origin = aGeneralReward.origin;
                    var target = aGeneralReward.target;

                    UICounterHandler.I.AddNewAmount(aCounter, aGeneralReward.amount);
                    aParticleController.SetOriginLocalPosition(origin.transform.position);
                    aParticleController.SetTargetLocalPosition(target.transform.position);
                    aParticleController.TargetAmount = aGeneralReward.amount;
                    UICounterHandler.I.StartScaling(aCounter, 0f);
                    aParticleController.StartEmiter(0, 10, true);

                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Runs on the first particle-amount change and then detaches itself, so the counter starts
    /// once. It counts up to TargetAmount and then waits for the coin counter to stop before
    /// signalling completion.
    /// </summary>
    private static void StartCoinCounter(ParticleController aController)
    {
        aController.OnParticleAmountChanged -= StartCoinCounter;
        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Coin, aController.TargetAmount, 0f);
        UICounterHandler.OnCoinCounterStop += CounterStop;
    }

    private static void StartFuelCounter(ParticleController aController)
    {
        aController.OnParticleAmountChanged -= StartFuelCounter;
        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Fuel, aController.TargetAmount, 0f);
        UICounterHandler.OnFuelCounterStop += CounterStop;
    }

    private static void StartGearCounter(ParticleController aController)
    {
        aController.OnParticleAmountChanged -= StartGearCounter;
        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Gear, aController.TargetAmount, 0f);
        UICounterHandler.OnGearCounterStop += CounterStop;
    }

    /// <summary>
    /// Potato, heat and piano differ only in trick id and share TryGiveTrick.
    /// </summary>
    private static bool TryGivePotato(GeneralReward aGeneralReward)
    {
        aGeneralReward.typeID = "TRICK_POTATO";
        return  TryGiveTrick(aGeneralReward);
    }

    private static bool TryGiveHeat(GeneralReward aGeneralReward)
    {
        aGeneralReward.typeID = "TRICK_HEATING";
        return  TryGiveTrick(aGeneralReward);
    }

    private static bool TryGivePiano(GeneralReward aGeneralReward)
    {
        aGeneralReward.typeID = "TRICK_PIANO";
        return  TryGiveTrick(aGeneralReward);
    }

    /// <summary>
    /// Requires the trick to be defined, owned and have a visual. The amount is added to the owned
    /// data before the visual is checked, so a missing visual still adds the value but returns
    /// false. Example: an amount of 3 shows "+3".
    /// </summary>
    private static bool TryGiveTrick(GeneralReward aGeneralReward)
    {
        string id = aGeneralReward.typeID;

        if (Delegator.I.TryGetTrickDataContainer().FindTrick(id) != null)
        {
            var trickdata = DataMaster.I.GetOwnedTrickData(id);

            if (trickdata != null)
            {
                trickdata.AddValue(aGeneralReward.amount);

                if (Delegator.I.TryGetTrickVisuals().FindVisual(id) != null)
                {
                    string buffMultiplier = string.Format("+{0}", aGeneralReward.amount);
                    string message = Delegator.I.TryGetTrickVisuals().FindVisual(id).MessageID;

                    MessageSystem.I.ShowRewardTrickMessage(message, buffMultiplier);
                    // Completion is signalled when the reward message stops.
                    MessageSystem.OnMessageStop += MessageStop;
                    return true;
                }
            }
        }

        return false;
    }



    /// <summary>
    /// Coin and Gear always pass, and None fails. For fuel, the current fuel plus the amount must
    /// not exceed twice MaxFuel truncated to an int. Example: MaxFuel 50, fuel 90 and amount 15
    /// give 105 &gt; 100, so it fails. A defined trick passes only if owned, while an undefined
    /// trick passes here even though TryGiveTrick would then fail.
    /// </summary>
    public static bool Validate(GeneralReward aGeneralReward)
    {
        string trickName = string.Empty;

        bool booleanCheck = false;

        if (aGeneralReward != null)
        {
            switch (aGeneralReward.reward)
            {
                case Reward.Coin:
                    booleanCheck = true;
                    break;
                case Reward.Fuel:
                    int checkFuelValue = Delegator.I.GetFuel() + aGeneralReward.amount;
                    booleanCheck = checkFuelValue <= (int)DataMaster.I.CurrentPlayer.MaxFuel * 2f;
                    break;
                case Reward.Gear:
                    booleanCheck = true;
                    break;
                case Reward.Potato:
                    trickName = "TRICK_POTATO";

                    if (Delegator.I.TryGetTrickDataContainer().FindTrick(trickName) != null)
                        return DataMaster.I.GetOwnedTrickData(trickName) != null;

                    booleanCheck = true;
                    break;
                case Reward.Heat:
                    trickName = "TRICK_HEATING";

                    if (Delegator.I.TryGetTrickDataContainer().FindTrick(trickName) != null)
                        return DataMaster.I.GetOwnedTrickData(trickName) != null;

                    booleanCheck = true;
                    break;
                case Reward.Piano:
                    trickName = "TRICK_PIANO";

                    if (Delegator.I.TryGetTrickDataContainer().FindTrick(trickName) != null)
                        return DataMaster.I.GetOwnedTrickData(trickName) != null;

                    booleanCheck = true;
                    break;
            }
        }

        return booleanCheck;
    }
}
