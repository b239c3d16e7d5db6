/*
 * Holds one player's whole save state as a single JsonUtility-serializable object, plus the nested
 * classes that model buyable, timed upgrades (tricks, cars, fuel capacity and fuel refill rate).
 * Upgradable keeps progress in a bit-flag State, an UpgradeStep counter and two tick stamps, and
 * its subclasses supply the step data, prices and the checks that also charge currency. A new
 * Upgradable registers itself with DataMaster.I one frame after it is built. A timed upgrade adds
 * its CheckProgress to Delegator.I.UpdateUpgrades, and Done later removes it. Save ordering rests
 * on a tick stamp kept as a string, which SetSaveTimeStamp writes and IsThisNewer compares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Native serializable playerdata structure. Does not distinguish if the data is remote or local.
/// </summary>
[Serializable]
public partial class PlayerData : BaseData, IChecksum, ISaveTimeStamp, IUploadable {

    /// <summary>
    /// Wraps the private serialized Override field so JsonUtility writes it into the saved JSON;
    /// SetSaveTimeStamp sets it back to false every time a new save stamp is taken.
    /// </summary>
    public bool ServerOverride { get { return Override; } set { Override = value; } }
    [SerializeField]
    private bool Override = false;

    /// <summary>
    /// Sets bit i of rewardEvent with OR, so repeating it changes nothing, and nothing in this
    /// class clears a bit. Example: rewardEvent 0, i 3 gives 1 &lt;&lt; 3 = 8. C# masks an int
    /// shift count to its low five bits, so i 32 acts on the same bit as i 0.
    /// </summary>
    public void SetRewardEvent(int i)
    {
        rewardEvent |= (1 << i);
    }
    /// <summary>
    /// Tests the bit that SetRewardEvent sets. Example: rewardEvent 8 gives true for i 3 and false
    /// for i 2.
    /// </summary>
    public bool DoneRewardEvent(int i)
    {
        return (rewardEvent & (1 << i)) != 0;
    }


    [Header("Edit the default starting values here")]
    public string PlayerName = "New Racer";

    public string CurrentCampaignID = "ENGLAND";
    public int ShopActivity = -1;

    //TUTORIAL TUTORIAL TUTORIAL TUTORIAL TUTORIAL 
    [HideInInspector]
    public int TutorialEvents;
    //TUTORIAL TUTORIAL TUTORIAL TUTORIAL TUTORIAL 
    [HideInInspector]
    public string TutorialProgress;

    public long StartterOfferTick;

    public bool ChallengeActivity = false;

    /// <summary>
    /// MaxFuel and FillrateFuel are Upgradable objects rather than plain numbers; their
    /// constructors add BOUGHT, and their implicit int conversions give MaxFuel and EverySeconds.
    /// </summary>
    [Header("Starting max fuel")]
    public PlayerMaxFuel MaxFuel;
    public PlayerFuelFillRate FillrateFuel;

    public int Trophies = 0;
    #region industrial currency

    /// <summary>
    /// Game currency (Hard);
    /// </summary>
    public int Coins = 5;

    /// <summary>
    /// Game currency(Soft)
    /// </summary>
    public int Fuel = 20;

    /// <summary>
    /// Non purchasable currency
    /// </summary>
    public int Gears = 1000;

    #endregion industrial currency

    #region Industrial structure

    [Header("Last Gameplay")]
    public long LastGasTick = 0;

    /// <summary>
    /// Last position of zoom animation 
    /// </summary>
    public float CampMapCamPos;
    public long rotaryTick;
    public long driveInTick;

    public long spinnerSeed;
    public PlayerData.SpinnerLevel spinnerLevel;
    

    /// <summary>
    /// Bit mask read and written only through SetRewardEvent and DoneRewardEvent; an int gives 32
    /// separate flags, indices 0 to 31.
    /// </summary>
    public int rewardEvent;

    /// <summary>
    /// Modifier for how many simultaneous upgrades are possible.
    /// More can be applied via an IAP or via a challenge.
    /// </summary>
    [Header("*Hand rubbing intensifies*")]
    public int MaxSimulateniousUpgrades = 1;

    /// <summary>
    /// Marked Serializable so JsonUtility stores the entries of placedRotarys along with the rest
    /// of the player.
    /// </summary>
    [Serializable]
    public class RotaryData
    {
        public int rotaryId;
        public int vehicles;
        public bool rewarded;
    }

    /// <summary>
    /// Serializable element of rotaryRewards.
    /// </summary>
    [Serializable]
    public class RewardData
    {
        public int index;
        public int value;
    }

    /// <summary>
    /// Serializable type of the spinnerLevel field, stored with the player.
    /// </summary>
    [Serializable]
    public class SpinnerLevel
    {
        public int levelNo;
        public long utcTick;
        public bool enabled;
    }

    [Header("Cheap tricks")]
    public List<OwnedTrick> OwnedTricks = new List<OwnedTrick>();

    [Header("Owned cars")]
    public List<OwnedCar> PlayerCars = new List<OwnedCar>();
    /// <summary>
    /// Lists of the nested serializable rotary types declared above.
    /// </summary>
    public List<RotaryData> placedRotarys = new List<RotaryData>();
    public List<RewardData> rotaryRewards = new List<RewardData>();

    public string SelectedCarID = "CAR_ID";

    /// <summary>
    /// Starts at -1 for a new player.
    /// </summary>
    public int LastPlayedLevel = -1;

    /// <summary>
    /// Latest level scores (inside campaign)
    /// </summary>
    public List<PlayerLevelScore> Scores = new List<PlayerLevelScore>();

    public List<LevelUnlock> UnlockedLevels = new List<LevelUnlock>();

    public List<string> questsPack = new List<string>();

    public List<OpenQuest> openQuests = new List<OpenQuest>();
    public List<AdGroupData> adGroupData = new List<AdGroupData>();

    /// <summary>
    /// Both challenge lists hold ChallengeManager.ActiveChallengeIndexer entries, split into active
    /// and finished.
    /// </summary>
    public List<ChallengeManager.ActiveChallengeIndexer> ActiveChallenges = new List<ChallengeManager.ActiveChallengeIndexer>();

    public List<ChallengeManager.ActiveChallengeIndexer> FinishedChallenges = new List<ChallengeManager.ActiveChallengeIndexer>();

    public List<string> LocalReciepts = new List<string>();

    public List<int> CalendarRewards = new List<int>();

    #endregion Industrial structure

    #region Data saving
    /// <summary>
    /// The save stamp is kept as a string in the serialized data and read as a long through
    /// saveTime.
    /// </summary>
    [SerializeField]
    private string savetime = "0";
    /// <summary>
    /// An empty string reads as 0; any other text goes through Convert.ToInt64, which throws
    /// FormatException if it is not a whole number. The setter writes the number back as decimal
    /// text, so "0" reads as 0.
    /// </summary>
    private long saveTime { get { return savetime != string.Empty ? Convert.ToInt64(savetime) : 0; } set { savetime = value.ToString(); } }

    /// <summary>
    /// Returns a fresh deep copy of the current PlayerData contents in an object.
    /// Be careful with the object, we want to preserve as much RAM as possible.
    /// try to destroy it ASAP, it's a massive chunk of useless data.
    /// </summary>
    /// <returns></returns>
    public PlayerData GetDeepCopy()
    {
        // Serializes public fields and [SerializeField] private fields such as savetime and
        // Override; properties such as UpgradeTime and the OnChanged event are not fields
        // JsonUtility writes, so the copy does not carry them.
        string s = JsonUtility.ToJson(this);

        // Parsing the JSON text builds a new object graph, so later edits to the copy's lists do
        // not reach this instance's lists.
        PlayerData dup = JsonUtility.FromJson<PlayerData>(s);

        return dup;
    }

    /// <summary>
    /// List.Find returns the first trick whose LoadoutSlot equals i, or null when none does; slot
    /// -1 matches any trick not placed in a slot.
    /// </summary>
    public OwnedTrick GetLoadoutBySlot(int i)
    {
       return OwnedTricks.Find(o => o.LoadoutSlot == i);
    }

    /// <summary>
    /// Easiest not to change this ID if you ever consider playing with a playerdata from previous versions!
    /// </summary>
    /// <returns></returns>
    public string GetPrefID() { return P_CHECKSUM; }
    /// <summary>
    /// Both the prefs ID and the upload ID return the same P_CHECKSUM constant, so a change to it
    /// changes both.
    /// </summary>
    public string GetUploadID() { return P_CHECKSUM; }

    /// <summary>
    /// Runs GetDefaultCar as soon as the object is built, so SelectedCarID is repaired whenever a
    /// car container is reachable at that moment.
    /// </summary>
    public PlayerData() : base()
    {
        GetDefaultCar();
    }

    #endregion Data Saving

    #region IData implementation

    /// <summary>
    /// Constant returned by GetPrefID and GetUploadID.
    /// </summary>
    private const string P_CHECKSUM = "PLAYERDATA";
    /// <summary>
    /// ServerOverride is cleared before the stamp is written, so each new stamp also drops the
    /// override flag. The stamp is DataMaster.UtcNow.Ticks, the value IsThisNewer compares.
    /// </summary>
    public void SetSaveTimeStamp()
    {
        ServerOverride = false;
        saveTime = DataMaster.UtcNow.Ticks;
    }
    public long GetSaveTimeStamp()
    {
        return saveTime;
    }
    #endregion IData implementation

    /// <summary>
    /// Strictly greater: with saveTime 100 the result is true for 99 and false for 100, so equal
    /// stamps never count as newer.
    /// </summary>
    public bool IsThisNewer(long other)
    {
        return saveTime > other;
    }

    /// <summary>
    /// Makes sure the selected car is owned
    /// </summary>
    public void GetDefaultCar()
    {
        // Does nothing unless Delegator.I and the car container are truthy; then only when GetCar
        // finds no car with SelectedCarID is the ID replaced by the container's StartingCarID.
        // With no Delegator.I the default "CAR_ID" stays as it is.
        if (Delegator.I && Delegator.I.TryGetCarContainer() && Delegator.I.TryGetCarContainer().GetCar(SelectedCarID) == null)
            SelectedCarID = Delegator.I.TryGetCarContainer().StartingCarID;
    }

    /// <summary>
    /// An item that can be upgraded by the player through various means.
    /// E.g. tricks and cars. Note that IAPs may modify the amount of simultaneous upgrades possible!
    /// </summary>
    [Serializable]
    [Unlock(typeof(PlayerData.Upgradable))]
    public abstract class Upgradable : ITimedUpgrade, IRushable, IDisposable
    {
        /// <summary>
        /// Step data for the step now being upgraded, returned by Initialize. It is an
        /// auto-property, which JsonUtility does not write, so after a load it is null until
        /// CheckProgress or StartUpgrade fills it in again.
        /// </summary>
        public UpgradeStepBase UpgradeTime { get; set; }
        /// <summary>
        /// Recorded by StartUpgrade from its forceUpgrade argument.
        /// </summary>
        public bool UpgradeForced { get; set; }

        public string ObjectID;
        /// <summary>
        /// Left false by the constructor and set true by Dispose; registerSelf and dispose both
        /// return early once it is true.
        /// </summary>
        private bool discard;

        /// <summary>
        /// New objects start with ACTIVITY; other flags are combined with it. Example: a bought car
        /// that is upgrading has ACTIVITY|BOUGHT|UPGRADING = 8 + 2 + 4 = 14.
        /// </summary>
        public OC_STATE_FLAGS State = OC_STATE_FLAGS.ACTIVITY;

        /// <summary>
        /// Each named value is a single bit, so any mix can be held at once and tested with
        /// ConditionCheck.
        /// </summary>
        [Flags]
        public enum OC_STATE_FLAGS
        {
            NONE = 0,
            NEW = 1 << 0,
            BOUGHT = 1 << 1,
            UPGRADING = 1 << 2,
            ACTIVITY = 1 << 3
        }

        /// <summary>
        /// Buying is valid only while the BOUGHT bit is clear.
        /// </summary>
        public virtual bool IsBuyValid()
        {
            return !ConditionCheck(OC_STATE_FLAGS.BOUGHT);
        }

        /// <summary>
        /// Needs a step left (UpgradeStep below MaxUpgrades), BOUGHT set and no upgrade running.
        /// PlayerMaxFuel and PlayerFuelFillRate override this without the BOUGHT test.
        /// </summary>
        public virtual bool IsUpgradeValid()
        {
            return UpgradeStep < MaxUpgrades() && ConditionCheck(OC_STATE_FLAGS.BOUGHT) && !ConditionCheck(OC_STATE_FLAGS.UPGRADING);
        }

        public virtual bool IsRushValid()
        {
            return ConditionCheck(OC_STATE_FLAGS.UPGRADING);
        }

        /// <summary>
        /// Checks in order buy, upgrade, rush, then the IStack case, else GEARS. Example: a bought
        /// car at step 2 of 5 that is not upgrading gives its upgrade currency, GEARS; once
        /// upgrading it gives COINS. A bought trick has MaxUpgrades 0, so it reaches the IStack
        /// branch and gives COINS.
        /// </summary>
        public CURRENCY_TYPE GetCurrencyType()
        {
            if (IsBuyValid())
                return GetInitialCurrencyType();

            if (IsUpgradeValid())
                return GetUpgradeCurrencyType();

            if (IsRushValid())
                return CURRENCY_TYPE.COINS;

            if (this is IStack)
                return ((IStack)this).GetStackCurrencyType();

            return CURRENCY_TYPE.GEARS;
        }

        /// <summary>
        /// Same idea as GetCurrencyType, but here the IStack check comes before the rush check, so
        /// a stackable object always reports its unit price ahead of any rush cost. Returns 0 when
        /// no case applies.
        /// </summary>
        public int GetPrice()
        {
            if (IsBuyValid())
                return GetInitialPrice();

            if (IsUpgradeValid())
                return GetUpgradeCost();

            if (this is IStack)
                return ((IStack)this).GetUnitPrice();

            if (IsRushValid())
                return GetRushCost();

            return 0;
        }

        /// <summary>
        /// Count of finished steps; Done and BuyInstant raise it only while it is below
        /// MaxUpgrades, so it stops at the top step.
        /// </summary>
        public int UpgradeStep;
        /// <summary>
        /// Start and finish of the running upgrade in the same tick units as
        /// DataMaster.UtcNow.Ticks; CheckProgress compares the finish tick with the current time.
        /// </summary>
        public long UpgradeStartTick;
        public long UpgradeFinishTick;

        /// <summary>
        /// Finalizer path: dispose unregisters the object unless Dispose already ran.
        /// </summary>
        ~Upgradable()
        {
            dispose();
        }
        /// <summary>
        /// Registration happens only when DataMaster.I is truthy, and is deferred through a
        /// coroutine on that object. With no DataMaster.I the object is never registered, and
        /// discard keeps its default of false.
        /// </summary>
        public Upgradable()
        {
            if (DataMaster.I)
            {
                discard = false;
                DataMaster.I.StartCoroutine(registerSelf());
            }
        }


        /// <summary>
        /// dispose runs while discard is still false, so this first call really unregisters;
        /// setting discard after it makes later calls, the finalizer's and a pending
        /// registerSelf's, do nothing.
        /// </summary>
        public void Dispose()
        {
            dispose();
            discard = true;
        }

        private void dispose()
        {
            // After an explicit Dispose, discard is true and this returns at once, so the
            // finalizer cannot unregister a second time.
            if (discard)
                return;
            if (DataMaster.I)
                DataMaster.I.UnregisterUpgrade(this);
            if (Delegator.I)
                Delegator.I.UpdateUpgrades -= CheckProgress;
        }

        /// <summary>
        /// Waits one frame before registering. If Dispose runs within that frame the object never
        /// registers. After the wait DataMaster.I is used without a check.
        /// </summary>
        private IEnumerator registerSelf()
        {
            yield return null;
            if (discard)
                yield break;
            DataMaster.I.RegisterUpgrade(this);
        }

        /// <summary>
        /// Both tests and charges: for COINS or GEARS it checks the balance, plays the
        /// confirm-upgrade sound if the object is bought and not upgrading (the buy sound
        /// otherwise), then subtracts the amount. A shortfall plays the negative sound, shows a
        /// popup and returns false. Any other CURRENCY_TYPE matches no case and returns true with
        /// nothing charged.
        /// </summary>
        public bool CanAffordAndBought(CURRENCY_TYPE c, int amount)
        {
            switch (c)
            {
                case CURRENCY_TYPE.COINS:
                    {
                        if (Delegator.I.HasCoins(amount))
                        {
                            if (ConditionCheck(OC_STATE_FLAGS.BOUGHT) && !ConditionCheck(OC_STATE_FLAGS.UPGRADING))
                                DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundConfirmUpgrade);
                            else
                                DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundBuy);
                            // The charge is passed as a negative amount, so a price of 50 becomes
                            // SetCoins(-50, true).
                            Delegator.I.SetCoins(-amount, true);
                            break;
                        }
                        else
                        {
                            DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundUINegative);//
                            Delegator.I.TryGivePopup("POPUP_INFO_MIN_COIN", "ID_NOT_ENOUGH_COINS", null, string.Empty);
                            return false;
                        }

                    }
                case CURRENCY_TYPE.GEARS:
                    {
                        if (Delegator.I.HasCurrency(amount))
                        {
                            if (ConditionCheck(OC_STATE_FLAGS.BOUGHT) && !ConditionCheck(OC_STATE_FLAGS.UPGRADING))
                                DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundConfirmUpgrade);
                            else
                                DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundBuy);
                            // Same pattern for the GEARS branch, through SetCurrency.
                            Delegator.I.SetCurrency(-amount, true);
                            break;
                        }
                        else
                        {
                            DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundUINegative);//
                            Delegator.I.TryGivePopup("POPUP_INFO_MIN_GEAR", "ID_NOT_ENOUGH_GEARS", null, string.Empty);
                            return false;
                        }

                    }
            }
            return true;
        }

        /// <summary>
        /// True only when every bit in flag is set. Example: State 10 (BOUGHT|ACTIVITY), flag
        /// BOUGHT gives 10 &amp; 2 = 2, true; flag BOUGHT|UPGRADING gives 10 &amp; 6 = 2, which is
        /// not 6, so false. NONE is always true, because anything ANDed with 0 equals 0.
        /// </summary>
        public bool ConditionCheck(OC_STATE_FLAGS flag)
        {
            return (State & flag) == flag;
        }

        /// <summary>
        /// Clears the given bits and then notifies Delegator.I when it is truthy; default(bool)
        /// passes false. AddState below does the same after setting the bits.
        /// </summary>
        public void RemoveStateFlag(OC_STATE_FLAGS flag)
        {
            State = State & ~flag;
            if (Delegator.I)
                Delegator.I.OwnedObjectStateChanged(default(bool));
        }

        public void AddState(OC_STATE_FLAGS flag)
        {
            State = State | flag;
            if (Delegator.I)
                Delegator.I.OwnedObjectStateChanged(default(bool));
        }

        /// <summary>
        /// Try to finish the upgrade right away
        /// </summary>
        /// <returns>True if the finish was possible and was made</returns>
        public bool RushUpgrade()
        {
            // RushCurrencyCheck also charges the rush price. For OwnedTrick it returns false, so
            // tricks cannot be rushed.
            if (RushCurrencyCheck())
            {
                Done();
                // Cancels the pending push notification for this object's runtime type once the
                // upgrade is finished early.
                PushNotificationsHelper.CancelUpgrades(GetType());
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Steps run in this order: free-mechanic check (skipped when forced), the max-step and
        /// already-upgrading check, loading the step data, scheduling the push notification, the
        /// currency charge (skipped when forced), an instant finish for a zero-length step, and
        /// only then the timer. A bought OwnedTrick has MaxUpgrades 0, so with UpgradeStep at 0 or
        /// above it stops at the max-step check.
        /// </summary>
        public bool StartUpgrade(bool forceUpgrade = false)
        {
            UpgradeForced = forceUpgrade;

            if (!forceUpgrade && !DataMaster.I.HasFreeMechanics())
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundUINegative);
                Delegator.I.TryGiveMechanicBuyPopup();
                return false;
            }


            if (UpgradeStep >= MaxUpgrades() || ConditionCheck(OC_STATE_FLAGS.UPGRADING))
            {
                DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundUINegative);//
                return false;
            }

            // The step data must be loaded before UpgradeCurrencyCheck, which reads
            // UpgradeTime.GearUpgradeCost.
            UpgradeTime = Initialize();

            // Converts the step length to seconds from its hour, minute and second parts. Example:
            // 1 h 2 min 5 s gives 3600 + 120 + 5 = 3725.
            PushNotificationsHelper.UpgradeComplete(GetType(), UpgradeTime.UpgradeTime.Hours * 3600 + UpgradeTime.UpgradeTime.Minutes * 60 + UpgradeTime.UpgradeTime.Seconds);

            if (!UpgradeCurrencyCheck() && !forceUpgrade)
                return false;

            // A zero-length step finishes at once through Done, with no ticks recorded and no
            // CheckProgress subscription.
            if (UpgradeTime.IsZero())
            {
                Done();
                return true;
            }

            // The start and finish ticks are set before UPGRADING is added, so CheckProgress never
            // sees the flag next to an old finish tick.
            UpgradeStartTick = DataMaster.UtcNow.Ticks;
            UpgradeFinishTick = UpgradeTime.GetTick();
            AddState(OC_STATE_FLAGS.UPGRADING);
            // From here Delegator.I drives completion by calling CheckProgress; Done removes the
            // handler again.
            Delegator.I.UpdateUpgrades += CheckProgress;
            Delegator.I.UpgradeStartedEvent(ObjectID);
            MyAnalytics.GarageAnalytics.I.UpgradeBought(this, UpgradeTime);
            Delegator.I.OwnedObjectStateChanged(default(bool));
            return true;
        }

        public bool IsUpgrading()
        {
            return (this.State & OC_STATE_FLAGS.UPGRADING) == OC_STATE_FLAGS.UPGRADING;
        }

        public long GetDoneTick()
        {
            return UpgradeFinishTick;
        }

        public long GetStartTick()
        {
            return UpgradeStartTick;
        }

        /// <summary>
        /// Polling handler. It reloads UpgradeTime if a load left it null, and finishes only when
        /// the finish tick is strictly in the past and UPGRADING is set. Example: finish tick 1000
        /// finishes at now 1001 but not at now 1000.
        /// </summary>
        public void CheckProgress()
        {
            if (UpgradeTime == null)
                UpgradeTime = Initialize();

            if (UpgradeFinishTick < DataMaster.UtcNow.Ticks && (this.State & OC_STATE_FLAGS.UPGRADING) == OC_STATE_FLAGS.UPGRADING)
            {
                Debug.Log("UpgradeDone()  for Car " + ObjectID + " Player has " + DataMaster.I.CurrentPlayer.PlayerCars.Count);
                // The flag is cleared here in every case. Done runs only while a step is left, and
                // Done is what removes the handler and raises UpgradeStep.
                RemoveStateFlag(OC_STATE_FLAGS.UPGRADING);

                if (UpgradeStep < MaxUpgrades())
                    Done();

                Delegator.I.OwnedObjectStateChanged(default(bool));
            }
        }

        /// <summary>
        /// Marks the object bought and applies the current step's effect before raising
        /// UpgradeStep. Example: a car at step 0 gains Upgrades[0].Performance and ends at step 1.
        /// It then calls Delegator.I.SetFuel(0, true).
        /// </summary>
        public void BuyInstant()
        {
            AddState(OC_STATE_FLAGS.BOUGHT);
            this.UpgradeDone();
            if (UpgradeStep < MaxUpgrades())
                UpgradeStep++;
            Delegator.I.OwnedObjectStateChanged(default(bool));
            Delegator.I.SetFuel(0, true);
        }

        /// <summary>
        /// UpgradeDone reads UpgradeStep before the increment, so the effect of step n is applied
        /// and the counter then moves to n + 1. Example: PlayerMaxFuel with MaxFuel 20 and step 0
        /// worth 5 becomes 25 at step 1. Removing CheckProgress stops the polling for this object.
        /// </summary>
        public void Done()
        {
            RemoveStateFlag(OC_STATE_FLAGS.UPGRADING);
            AddState(OC_STATE_FLAGS.ACTIVITY);
            this.UpgradeDone();
            UnlockManager.I.NewUnlock(this,true);
            if (UpgradeStep < MaxUpgrades())
                UpgradeStep++;
            Delegator.I.UpgradeDoneEvent(ObjectID);
            Delegator.I.UpdateUpgrades -= CheckProgress;
            MyAnalytics.GarageAnalytics.I.UpgradeRushed(this, GetRushCost());
            Delegator.I.OwnedObjectStateChanged(default(bool));
        }

        #region implemented abstract members of ITimedUpgrade
        /// <summary>
        /// Subclass hooks. The currency checks charge as well as test, and UpgradeDone must read
        /// UpgradeStep as the step being finished, because Done raises it afterwards.
        /// </summary>
        public abstract UpgradeStepBase Initialize();
        public abstract int GetInitialPrice();
        public abstract CURRENCY_TYPE GetInitialCurrencyType();
        public abstract bool BuyUpgradable();
        public abstract int GetUpgradeCost();
        public abstract CURRENCY_TYPE GetUpgradeCurrencyType();
        public abstract bool UpgradeCurrencyCheck();
        #endregion
        #region IRushable implementation
        public abstract int GetRushCost();
        public abstract bool RushCurrencyCheck();
        #endregion
        #region implemented abstract members of Upgradable
        public abstract int MaxUpgrades();

        public abstract void UpgradeDone();
        public abstract void GiveBuyPopup();

        public abstract void GiveUpgradePopup();

        public abstract void GiveRushPopup();
        #endregion

        public string GetObjectID()
        {
            return this.ObjectID;
        }

        /// <summary>
        /// Lets an Upgradable be tested as a bool, as in if (upg); it is a plain reference test
        /// against null.
        /// </summary>
        public static implicit operator bool(PlayerData.Upgradable upg)
        {
            return upg != null;
        }



    }

    /// <summary>
    /// Identication and amount of a possible TRICK
    /// Note that they can have unique graph upgrades with each other.
    /// </summary>
    [Serializable]
    public partial class OwnedTrick : Upgradable, IGeneralUpgrade, IThumb, IIconText, IStack, ISprite, IUpgradeBar, IName
    {
        /// <summary>
        /// Stack count; ChangeValue and TryToBuy change it. GetAmount below asks DataMaster.I
        /// instead of reading this field.
        /// </summary>
        public int Amount;
        /// <summary>
        /// -1 means no loadout slot; the conversion from CheapTrick assigns a slot only when one is
        /// free.
        /// </summary>
        public int LoadoutSlot = -1;
        public delegate void onValueChanged(int i);
        /// <summary>
        /// A delegate event, so it is not written to JSON and has no handlers after a load or a
        /// deep copy.
        /// </summary>
        public event onValueChanged OnChanged;
        /// <summary>
        /// Handlers get the new total while Amount still holds the old one, since ChangeValue
        /// raises the event before assigning. Example: Amount 2, v 3 raises OnChanged(5), then
        /// Amount becomes 5.
        /// </summary>
        public void AddValue(int v)
        {
            ChangeValue(Amount + v);
        }
        public void ChangeValue(int v)
        {
            if (OnChanged != null)
                OnChanged(v);
            Amount = v;
        }

        #region implemented abstract members of Upgradable
        /// <summary>
        /// No step data and MaxUpgrades 0, so IsUpgradeValid is false for tricks (0 &lt; 0 fails)
        /// and StartUpgrade stops at its max-step check.
        /// </summary>
        public override UpgradeStepBase Initialize()
        {
            return null;
        }

        public override int MaxUpgrades()
        {
            return 0;
        }
        #endregion

        public PlayerData.Upgradable GetObject()
        {
            return this;
        }
        public int GetAmount()
        {
            return DataMaster.I.GetTrickCount(ObjectID);
        }
        public int GetMaxAmount()
        {
            return DataMaster.I.GetTrickMaxAmount(ObjectID);
        }

        #region POPUP PROPERTIES ACCESS
        public string GetPopupBuyTitle()
        {
            return Delegator.I.TryGetTrickDataContainer().TrickBuyPopupTitle;
        }

        public string GetPopupRushTitle()
        {
            return Delegator.I.TryGetTrickDataContainer().TrickRushPopupTitle;
        }

        public string GetPopupUpgradeTitle()
        {
            return Delegator.I.TryGetTrickDataContainer().TrickUpgradePopupTitle;
        }
        #endregion

        public string GetName()
        {
            return DataMaster.I.GetTrickName(ObjectID);
        }
        public string GetDescription()
        {
            return DataMaster.I.GetTrickDescription(ObjectID);
        }
        /// <summary>
        /// Clamps a negative configured cost to 0. Example: -5 gives 0, 40 gives 40.
        /// </summary>
        public int GetUnitPrice()
        {
            return Mathf.Max(DataMaster.I.CheapTrickCost(ObjectID), 0);
        }
        public CURRENCY_TYPE GetStackCurrencyType()
        {
            return CURRENCY_TYPE.COINS;
        }
        public UnityEngine.Sprite GetUnlockedSprite()
        {
            return Delegator.I.TryGetTrickVisuals().FindVisual(ObjectID).Descriptive;
        }
        public UnityEngine.Sprite GetThumb()
        {
            return Delegator.I.TryGetTrickVisuals().FindVisual(ObjectID).GarageThumb;
        }
        /// <summary>
        /// Rounds the potency up. Example: 2.3 gives 3. When no trick has this ObjectID it returns
        /// 666.
        /// </summary>
        public float GetBarCurrentValue()
        {
            CheapTrick trick = Delegator.I.TryGetTrickDataContainer().FindTrick(ObjectID);
            if (trick != default(CheapTrick))
            {
                return Mathf.CeilToInt(trick.Potency);
            }
            else return 666;

        }
        /// <summary>
        /// Text of the bar value, so potency 2.3 shows as "3".
        /// </summary>
        public string GetIconText()
        {
            return GetBarCurrentValue().ToString();
        }
        /// <summary>
        /// Tricks have no step values, so every step reports 0.
        /// </summary>
        public float GetBarStepValue(int step)
        {
            return 0;
        }
        public float GetBarMaxValue()
        {
            return GetAbsoluteMax();
        }
        public int GetAbsoluteMax()
        {
            return Delegator.I.TryGetTrickDataContainer().AbsoluteMaxTrickPotency;
        }
        public float GetBarBaseOffset()
        {
            return Delegator.I.TryGetTrickDataContainer().RelativeZeroTrickPotency;
        }

        public bool IsAbsolutes()
        {
            return false;
        }

        /// <summary>
        /// Buys one unit for coins when the player has the cost and Amount is below the configured
        /// maximum; both values come from DataMaster.I. It uses the raw CheapTrickCost rather than
        /// the clamped GetUnitPrice.
        /// </summary>
        public bool TryToBuy()
        {
            int maxAmount = DataMaster.I.GetTrickMaxAmount(ObjectID);
            int trickcost = DataMaster.I.CheapTrickCost(ObjectID);
            if (Delegator.I.HasCoins(trickcost) && Amount < maxAmount)
            {
                Delegator.I.SetCoins(-trickcost, true);
                DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundBuy);//

                // Amount += 1 is evaluated first, so Amount is already raised when OnChanged
                // fires, and ChangeValue assigns the same value again. Example: Amount 2 becomes 3
                // and handlers get 3.
                ChangeValue(Amount += 1);
                Delegator.I.BoughtEvent(ObjectID);
                AnalyticsHandler.I.BuyTrick(ObjectID, trickcost);

                return true;
            }

            DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundUINegative);//
            return false;
        }

        #region implemented abstract members of Upgradable

        public override CURRENCY_TYPE GetUpgradeCurrencyType()
        {
            return CURRENCY_TYPE.COINS;
        }
        // A trick has no upgrade steps (MaxUpgrades is 0); buying it adds one to its stack.
        public override int GetInitialPrice() { return GetUnitPrice(); }
        public override CURRENCY_TYPE GetInitialCurrencyType() { return CURRENCY_TYPE.COINS; }
        public override bool BuyUpgradable() { return TryToBuy(); }
        /// <summary>
        /// Upgrade and rush cost nothing and their checks fail, so a trick changes only through
        /// buying.
        /// </summary>
        public override int GetUpgradeCost() { return 0; }
        public override bool UpgradeCurrencyCheck() { return false; }
        public override int GetRushCost() { return 0; }
        public override bool RushCurrencyCheck() { return false; }
        public override void UpgradeDone() { }

        /// <summary>
        /// Builds an owned trick from its config: the unlock amount is taken as the stack, and
        /// BOUGHT is added next to the default ACTIVITY. A loadout slot is taken only when
        /// DataMaster.I, the trick data container and a free slot are all present; otherwise
        /// LoadoutSlot stays -1.
        /// </summary>
        public static implicit operator OwnedTrick(CheapTrick trickdata)
        {
            OwnedTrick newT = new OwnedTrick();
            newT.ObjectID = trickdata.TrickID;
            newT.Amount = trickdata.AmountOnUnlock;
            newT.State |= OC_STATE_FLAGS.BOUGHT;
            if (DataMaster.I && Delegator.I.TryGetTrickDataContainer() && DataMaster.I.HasFreeLoadoutSlots())
                newT.LoadoutSlot = DataMaster.I.GetNextFreeLoadoutSlot();
            return newT;
        }

        /// <summary>
        /// All three popups open the same trick popup for this ObjectID.
        /// </summary>
        public override void GiveBuyPopup()
        {
            Delegator.I.TryGiveTrickPopup(this.GetObjectID());
        }

        public override void GiveUpgradePopup()
        {
            Delegator.I.TryGiveTrickPopup(this.GetObjectID());
        }

        public override void GiveRushPopup()
        {
            Delegator.I.TryGiveTrickPopup(this.GetObjectID());
        }

        #endregion

    }

    /// <summary>
    /// Različni tipi avtov v garaži
    /// </summary>
    [Serializable]
    [Unlock(typeof(PlayerData.OwnedCar))]
    public class OwnedCar : Upgradable, ISprite, IThumb, IIntValue, IIntStepValue, IName
    {
        /// <summary>
        /// Starts at CarData.BasePerformance in the conversion below, and UpgradeDone adds each
        /// finished step's Performance to it.
        /// </summary>
        public int CarPerformance;

        public bool IsAbsolutes()
        {
            return false;
        }
        #region implemented abstract members of Upgradable

        /// <summary>
        /// Adds the Performance of step UpgradeStep, which is not yet raised. When that step is the
        /// last one the share event fires. Example: 3 upgrades and UpgradeStep 2 gives Count 3 == 2
        /// + 1. A missing car returns early, with no quest message.
        /// </summary>
        public override void UpgradeDone()
        {
            Car car = Delegator.I.TryGetCarContainer().GetCar(ObjectID);
            if (car == null)
                return;
            CarPerformance += car.Data.Upgrades[UpgradeStep].Performance;

            if (car.Data.Upgrades.Count == UpgradeStep + 1)
            {
                ShareMessages.ShareCarEvent(ShareMessages.CarEvent.Upgrade, ObjectID);
            }

            QuestMessages.I.CarUpgraded();
        }

        /// <summary>
        /// The step count is the length of the car's upgrade list. GetCar's result is used without
        /// a null check.
        /// </summary>
        public override int MaxUpgrades()
        {
            var car = Delegator.I.TryGetCarContainer().GetCar(ObjectID);
            return car.Data.Upgrades.Count;
        }
        #endregion

        #region implemented abstract members of ITimedUpgrade
        /// <summary>
        /// Throws when the car is missing, and otherwise returns the step at UpgradeStep.
        /// StartUpgrade calls it only after its max-step check, so there the index stays within the
        /// list.
        /// </summary>
        public override UpgradeStepBase Initialize()
        {
            var car = Delegator.I.TryGetCarContainer().GetCar(ObjectID);
            if (car == null)
                throw new Exception("Out of brains Exception..");
            return car.Data.Upgrades[UpgradeStep];
        }
        public override int GetInitialPrice()
        {
            return Delegator.I.TryGetCarContainer().GetCar(ObjectID).Data.BuyPrice;
        }

        public override CURRENCY_TYPE GetInitialCurrencyType()
        {
            return CURRENCY_TYPE.GEARS;
        }

        /// <summary>
        /// Charges the car's BuyPrice in gears through CanAffordAndBought; on success the car
        /// becomes the selected car, gains BOUGHT, and the bought, analytics and share events fire.
        /// </summary>
        public override bool BuyUpgradable()
        {
            var car = Delegator.I.TryGetCarContainer().GetCar(ObjectID);
            if (car == null)
            {
                Debug.LogError("Owned car doesn't exist in the car container.");
                return false;
            }
            if (!CanAffordAndBought(CURRENCY_TYPE.GEARS, car.Data.BuyPrice))
                return false;
            DataMaster.I.CurrentPlayer.SelectedCarID = ObjectID;
            AddState(OC_STATE_FLAGS.BOUGHT);
            AnalyticsHandler.I.CarBought(ObjectID);
            Delegator.I.BoughtEvent(ObjectID);

            ShareMessages.ShareCarEvent(ShareMessages.CarEvent.Purchase, ObjectID);

            return true;
        }

        /// <summary>
        /// Charges the gear cost of the step loaded in UpgradeTime, so Initialize must have run
        /// first, as StartUpgrade does.
        /// </summary>
        public override bool UpgradeCurrencyCheck()
        {
            return CanAffordAndBought(CURRENCY_TYPE.GEARS, UpgradeTime.GearUpgradeCost);
        }
        #endregion

        #region implemented abstract members of IRushable

        /// <summary>
        /// Remaining minutes go through the garage rush-cost curve, are floored, and are clamped at
        /// 0. Example: 90 minutes left and a curve value of 12.7 at 90 give 12. Once the finish
        /// tick is past, the minutes are negative.
        /// </summary>
        public override int GetRushCost()
        {
            long endLeft = UpgradeFinishTick - DataMaster.UtcNow.Ticks;
            TimeSpan left = new TimeSpan(endLeft);
            float totalMinutes = (float)left.TotalMinutes;
            return Mathf.Max(Mathf.FloorToInt(DataMaster.I.GarageData.CarsRushUpgradeCostOverTime.Evaluate((float)totalMinutes)), 0);

        }

        public override bool RushCurrencyCheck()
        {
            return CanAffordAndBought(CURRENCY_TYPE.COINS, GetRushCost());
        }
        /// <summary>
        /// Performance gained by step i, read straight from the car's upgrade list.
        /// </summary>
        public int GetStepValue(int i)
        {
            Car car = Delegator.I.TryGetCarContainer().GetCar(GetObjectID());
            return car.Data.Upgrades[i].Performance;
        }
        /// <summary>
        /// Same value as GetStepValue, placed into the container's UpgradeStepFormatting string.
        /// </summary>
        public string GetStepFormatting(int i)
        {
            Car car = Delegator.I.TryGetCarContainer().GetCar(GetObjectID());
            return string.Format(Delegator.I.TryGetCarContainer().UpgradeStepFormatting,car.Data.Upgrades[i].Performance);
        }
        /// <summary>
        /// Uses the container's fallback sprite when the car is missing or has no unlocked image.
        /// </summary>
        public UnityEngine.Sprite GetUnlockedSprite()
        {
            Car car = Delegator.I.TryGetCarContainer().GetCar(ObjectID);
            if (car == null)
                return Delegator.I.TryGetCarContainer().FallBackUnlocked;
            else return !car.CarUnlockedImage ? Delegator.I.TryGetCarContainer().FallBackUnlocked : car.CarUnlockedImage;
        }
        public UnityEngine.Sprite GetThumb()
        {
            return Delegator.I.TryGetCarContainer().PerformanceIcon;
        }
        /// <summary>
        /// Returns a fixed placeholder text when no car has this ObjectID.
        /// </summary>
        public string GetName()
        {
            Car c = Delegator.I.TryGetCarContainer().GetCar(ObjectID);
            if (c != null)
                return c.Data.CarName;
            else
                return "Car name not found :o)";
        }
        public int GetCurrentValue()
        {
            return CarPerformance;
        }
        #endregion

        #region implemented abstract members of Upgradable

        /// <summary>
        /// Gear cost of the current step, looked up by car ID and UpgradeStep in the car container.
        /// </summary>
        public override int GetUpgradeCost()
        {
            return Delegator.I.TryGetCarContainer().GetCarUpgradeCost(ObjectID, UpgradeStep, CURRENCY_TYPE.GEARS);
        }
        public override CURRENCY_TYPE GetUpgradeCurrencyType()
        {
            return CURRENCY_TYPE.GEARS;
        }

        /// <summary>
        /// A new car from config starts at step 0 with its base performance and NEW added to
        /// ACTIVITY. A BuyPrice of 0 or less also adds BOUGHT, giving ACTIVITY|NEW|BOUGHT = 8 + 1 +
        /// 2 = 11.
        /// </summary>
        public static implicit operator OwnedCar(CarData carData)
        {
            OwnedCar newcar = new OwnedCar();
            newcar.ObjectID = carData.ID;
            newcar.UpgradeStep = 0;
            newcar.CarPerformance = carData.BasePerformance;
            newcar.State |= OC_STATE_FLAGS.NEW;
            if (carData.BuyPrice <= 0)
                newcar.State |= OC_STATE_FLAGS.BOUGHT;
            return newcar;
        }

        /// <summary>
        /// Buy and upgrade popups ask for gears and the rush popup asks for coins, matching the
        /// currencies charged above.
        /// </summary>
        public override void GiveBuyPopup()
        {
            Delegator.I.TryGiveCarBuyPopup(CURRENCY_TYPE.GEARS, POPUP_TYPE.BUY, this);
        }

        public override void GiveUpgradePopup()
        {
            Delegator.I.TryGiveCarBuyPopup(CURRENCY_TYPE.GEARS, POPUP_TYPE.UPGRADE, this);
        }

        public override void GiveRushPopup()
        {
            Delegator.I.TryGiveCarBuyPopup(CURRENCY_TYPE.COINS, POPUP_TYPE.RUSH, this);
        }

        #endregion

        /// <summary>
        /// Removes the polling handler. C# then runs the base Upgradable finalizer too, which calls
        /// dispose.
        /// </summary>
        ~OwnedCar()
        {
            if (Delegator.I)
                Delegator.I.UpdateUpgrades -= CheckProgress;
        }

    }

    /// <summary>
    /// Player's specific generic upgrade on his max available fuel
    /// </summary>
    [Serializable]
    public partial class PlayerMaxFuel : Upgradable, IUpgradeFlavorText, IGeneralUpgrade, IIntStepValue, IIconText, IIntMaxValue, IUpgradeBar, ISpecialCondition, ISprite, IThumb, IButtonInfo, ICustom, IName
    {
        /// <summary>
        /// Starting capacity; each finished step adds its GenericValue in UpgradeDone.
        /// </summary>
        public int MaxFuel = 20;

        /// <summary>
        /// The base constructor runs first; adding BOUGHT here makes the buy path already complete.
        /// </summary>
        public PlayerMaxFuel()
        {
            AddState(OC_STATE_FLAGS.BOUGHT);
        }

        #region implemented abstract members of ITimedUpgrade

        /// <summary>
        /// Unlike the base rule, BOUGHT is not needed; only a remaining step and no running upgrade
        /// matter.
        /// </summary>
        public override bool IsUpgradeValid()
        {
            return UpgradeStep < MaxUpgrades() && !ConditionCheck(OC_STATE_FLAGS.UPGRADING);
        }

        #endregion
        #region implemented abstract members of ICheapTrick
        public UnityEngine.Sprite GetUnlockedSprite()
        {
            return GeneralUpgrades.I.FuelSprite;
        }
        public string GetFlavor()
        {
            return GeneralUpgrades.I.FuelUpgradeDone;
        }

        public string GetDescription()
        {
            return GeneralUpgrades.I.FuelDescription;
        }

        public string GetPopupBuyTitle()
        {
            return GeneralUpgrades.I.FuelBuyPopupTitle;
        }

        public string GetPopupRushTitle()
        {
            return GeneralUpgrades.I.FuelRushPopupTitle;
        }

        public string GetPopupUpgradeTitle()
        {
            return GeneralUpgrades.I.FuelUpgradePopupTitle;
        }


        public string GetName()
        {
            return GeneralUpgrades.I.FuelName;
        }
        #endregion
        public PlayerData.Upgradable GetObject()
        {
            return this;
        }
        #region implemented abstract members of Upgradable

        /// <summary>
        /// Returns null once every step is done, rather than indexing past the list.
        /// </summary>
        public override UpgradeStepBase Initialize()
        {
            if (UpgradeStep < MaxUpgrades())
                return GeneralUpgrades.I.FuelUpgradeSteps[UpgradeStep];
            else return null;
        }

        public override int MaxUpgrades()
        {
            return GeneralUpgrades.I.FuelUpgradeSteps.Count;
        }

        #endregion

        #region implemented abstract members of ISpecialCondition

        /// <summary>
        /// True when this object equals the MaxFuel of DataMaster.I.DefaultPlayerValues.
        /// </summary>
        public bool SpecialCondition()
        {
            return DataMaster.I.DefaultPlayerValues.MaxFuel == this;
        }

        #endregion

        #region implemented abstract members of ITimedUpgrade

        /// <summary>
        /// Charges the gear cost of the step loaded in UpgradeTime.
        /// </summary>
        public override bool UpgradeCurrencyCheck()
        {
            return CanAffordAndBought(CURRENCY_TYPE.GEARS, UpgradeTime.GearUpgradeCost);
        }
        #endregion

        #region implemented abstract members of IRushable

        /// <summary>
        /// While upgrading, the price follows the minutes left; otherwise it uses the whole length
        /// of the loaded step, so UpgradeTime must be set. Both go through the general rush curve,
        /// are floored, and are clamped at 0. Example: a 30-minute step with a curve value of 4.9
        /// gives 4.
        /// </summary>
        public override int GetRushCost()
        {
            if (ConditionCheck(OC_STATE_FLAGS.UPGRADING))
            {
                long endLeft = UpgradeFinishTick - DataMaster.UtcNow.Ticks;
                TimeSpan left = new TimeSpan(endLeft);
                float totalMinutes = (float)left.TotalMinutes;
                return Mathf.Max(Mathf.FloorToInt(DataMaster.I.GarageData.GeneralsRushUpgradeCostOverTime.Evaluate((float)totalMinutes)), 0);
            }

            float expectedminutes = UpgradeTime.UpgradeTime.GetMinutes();
            return Mathf.Max(Mathf.FloorToInt(DataMaster.I.GarageData.GeneralsRushUpgradeCostOverTime.Evaluate((float)expectedminutes)), 0);
        }

        public override bool RushCurrencyCheck()
        {
            return CanAffordAndBought(CURRENCY_TYPE.COINS, GetRushCost());
        }
        #endregion

        /// <summary>
        /// Adds the GenericValue of step UpgradeStep, read before Done raises the step. Example:
        /// MaxFuel 20 and step 0 worth 5 give 25.
        /// </summary>
        public override void UpgradeDone()
        {
            MaxFuel += GeneralUpgrades.I.FuelUpgradeSteps[UpgradeStep].GenericValue;
            QuestMessages.I.FuelUpgraded();
        }

        /// <summary>
        /// GenericValue of step i, as a float for the bar; GetStepValue below returns the same
        /// number as an int.
        /// </summary>
        public float GetBarStepValue(int i)
        {
            return GeneralUpgrades.I.FuelUpgradeSteps[i].GenericValue;
        }

        public int GetStepValue(int i)
        {
            return GeneralUpgrades.I.FuelUpgradeSteps[i].GenericValue;
        }
        public string GetStepFormatting(int i)
        {
            return string.Format(GeneralUpgrades.I.FuelStepFormatting,GeneralUpgrades.I.FuelUpgradeSteps[i].GenericValue);
        }
        public float GetBarCurrentValue()
        {
            return MaxFuel;
        }

        public string GetIconText()
        {
            return MaxFuel.ToString();
        }

        /// <summary>
        /// Current capacity plus every step not yet done. Example: steps [5, 10, 15], UpgradeStep 1
        /// and MaxFuel 25 give 25 + 10 + 15 = 50. GetMaxValue computes the same as an int.
        /// </summary>
        public float GetBarMaxValue()
        {
            int tmp = MaxFuel;
            for (int i = UpgradeStep; i < MaxUpgrades(); i++)
            {
                tmp += GeneralUpgrades.I.FuelUpgradeSteps[i].GenericValue;
            }
            return tmp;
        }
        public int GetMaxValue()
        {
            int tmp = MaxFuel;
            for (int i = UpgradeStep; i < MaxUpgrades(); i++)
            {
                tmp += GeneralUpgrades.I.FuelUpgradeSteps[i].GenericValue;
            }
            return tmp;
        }

        public int GetAbsoluteMax()
        {
            return GeneralUpgrades.I.AbsoluteMaxFuel;
        }
        public float GetBarBaseOffset()
        {
            return GeneralUpgrades.I.BaseOffset;
        }

        public UnityEngine.Sprite GetThumb()
        {
            return GeneralUpgrades.I.FuelIcon;
        }

        public bool IsAbsolutes()
        {
            return false;
        }

        public PlayerData.Upgradable GetUpgradable()
        {
            return this;
        }

        public int RequiredTrophiesToUnlock()
        {
            return 0;
        }

        /// <summary>
        /// Coin cost of the current step while upgrading and gear cost otherwise, each clamped at
        /// 0. Both read index UpgradeStep, so the step must still exist.
        /// </summary>
        public override int GetUpgradeCost()
        {
            if (ConditionCheck(OC_STATE_FLAGS.UPGRADING))
                return Mathf.Max(GeneralUpgrades.I.FuelUpgradeSteps[UpgradeStep].CoinUpgradeCost, 0);
            else
                return Mathf.Max(GeneralUpgrades.I.FuelUpgradeSteps[UpgradeStep].GearUpgradeCost, 0);
        }

        public override CURRENCY_TYPE GetUpgradeCurrencyType()
        {
            return CURRENCY_TYPE.GEARS;
        }
        /// <summary>
        /// Price 0 in gears, so BuyUpgradable calls CanAffordAndBought with an amount of 0 before
        /// adding BOUGHT.
        /// </summary>
        public override int GetInitialPrice() { return 0; }
        public override CURRENCY_TYPE GetInitialCurrencyType() { return CURRENCY_TYPE.GEARS; }
        public override bool BuyUpgradable() { if (!CanAffordAndBought(GetInitialCurrencyType(), GetInitialPrice())) return false; AddState(OC_STATE_FLAGS.BOUGHT); return true; }

        public bool IsUnlocked()
        {
            return true;
        }

        public bool GetComingSoon()
        {
            return false;
        }

        public bool IsNextUnlock()
        {
            return false;
        }

        public override void GiveBuyPopup()
        {
            Delegator.I.TryGiveGenericBuyPopup(this);
        }

        public override void GiveUpgradePopup()
        {
            Delegator.I.TryGiveGenericBuyPopup(this);
        }

        public override void GiveRushPopup()
        {
            Delegator.I.TryGiveGenericBuyPopup(this);
        }

        public UnityEngine.Sprite GetLockedSprite()
        {
            return null;
        }

        /// <summary>
        /// Lets the object stand in for its MaxFuel; a null reference throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator int(PlayerMaxFuel value)
        {
            return value.MaxFuel;
        }
    }

    /// <summary>
    /// Player's specific generic upgrade on his fuel fill rate
    /// </summary>
    [Serializable]
    public partial class PlayerFuelFillRate : Upgradable, IUpgradeFlavorText, IGeneralUpgrade, IIconText, IIntMaxValue, IIntStepValue, IUpgradeBar, ISpecialCondition, ISprite, IThumb, IButtonInfo, ICustom, IName
    {
        public PlayerFuelFillRate()
        {
            AddState(OC_STATE_FLAGS.BOUGHT);
        }

        /// <summary>
        /// Seconds per refill, taken from the last finished step (index UpgradeStep - 1) and capped
        /// at 180. Example: steps [120, 90, 60] at UpgradeStep 2 give 90. At step 0, or with no
        /// steps configured, it gives FallBackFillRate.
        /// </summary>
        public int EverySeconds
        {
            get { return (GeneralUpgrades.I && GeneralUpgrades.I.FuelFillrateUpgradeSteps != null && 0 < GeneralUpgrades.I.FuelFillrateUpgradeSteps.Count && UpgradeStep > 0) ? Mathf.Min(GeneralUpgrades.I.FuelFillrateUpgradeSteps[UpgradeStep - 1].GenericValue, 180) : GeneralUpgrades.I.FallBackFillRate; }
        }

        #region implemented abstract members of ITimedUpgrade

        /// <summary>
        /// As for PlayerMaxFuel, only a remaining step and no running upgrade are needed.
        /// </summary>
        public override bool IsUpgradeValid()
        {
            return UpgradeStep < MaxUpgrades() && !ConditionCheck(OC_STATE_FLAGS.UPGRADING);
        }

        #endregion
        #region implemented abstract members of ICheapTrick

        public UnityEngine.Sprite GetUnlockedSprite()
        {
            return GeneralUpgrades.I.FuelFillrateSprite;
        }
        public string GetFlavor()
        {
            return GeneralUpgrades.I.FuelFillrateUpgradeDone;
        }

        public string GetDescription()
        {
            return GeneralUpgrades.I.FuelFillrateDescription;
        }

        public string GetPopupBuyTitle()
        {
            return GeneralUpgrades.I.FuelFillrateBuyPopupTitle;
        }

        public string GetPopupRushTitle()
        {
            return GeneralUpgrades.I.FuelFillrateRushPopupTitle;
        }

        public string GetPopupUpgradeTitle()
        {
            return GeneralUpgrades.I.FuelFillrateUpgradePopupTitle;
        }

        public string GetName()
        {
            return GeneralUpgrades.I.FuelFillrateName;
        }
        #endregion

        public PlayerData.Upgradable GetObject()
        {
            return this;
        }

        #region implemented abstract members of Upgradable

        /// <summary>
        /// Step data for UpgradeStep, or null once every step is done.
        /// </summary>
        public override UpgradeStepBase Initialize()
        {
            if (UpgradeStep < MaxUpgrades())
                return GeneralUpgrades.I.FuelFillrateUpgradeSteps[UpgradeStep];
            else return null;
        }

        public override int MaxUpgrades()
        {
            return GeneralUpgrades.I.FuelFillrateUpgradeSteps.Count;
        }

        #endregion

        #region implemented abstract members of ISpecialCondition

        /// <summary>
        /// True when this object equals the FillrateFuel of DataMaster.I.DefaultPlayerValues.
        /// </summary>
        public bool SpecialCondition()
        {
            return DataMaster.I.DefaultPlayerValues.FillrateFuel == this;
        }

        #endregion

        #region implemented abstract members of ITimedUpgrade

        public override bool UpgradeCurrencyCheck()
        {
            return CanAffordAndBought(CURRENCY_TYPE.GEARS, UpgradeTime.GearUpgradeCost);
        }
        #endregion

        #region implemented abstract members of IRushable

        /// <summary>
        /// Same rush pricing as PlayerMaxFuel: minutes left while upgrading, else the whole length
        /// of the loaded step, through the general rush curve, floored and clamped at 0.
        /// </summary>
        public override int GetRushCost()
        {
            if (ConditionCheck(OC_STATE_FLAGS.UPGRADING))
            {
                long endLeft = UpgradeFinishTick - DataMaster.UtcNow.Ticks;
                TimeSpan left = new TimeSpan(endLeft);
                float totalMinutes = (float)left.TotalMinutes;
                return Mathf.Max(Mathf.FloorToInt(DataMaster.I.GarageData.GeneralsRushUpgradeCostOverTime.Evaluate((float)totalMinutes)), 0);
            }

            float expectedminutes = UpgradeTime.UpgradeTime.GetMinutes();
            return Mathf.Max(Mathf.FloorToInt(DataMaster.I.GarageData.GeneralsRushUpgradeCostOverTime.Evaluate((float)expectedminutes)), 0);
        }

        public override bool RushCurrencyCheck()
        {
            return CanAffordAndBought(CURRENCY_TYPE.COINS, GetRushCost());
        }
        #endregion

        /// <summary>
        /// Changes no field; the new rate comes from the UpgradeStep increment that Done makes
        /// afterwards, which EverySeconds reads.
        /// </summary>
        public override void UpgradeDone()
        {
            QuestMessages.I.FuelUpgraded();
        }

        /// <summary>
        /// Bar position of step `step`, measured so that faster rates sit higher. Example: steps
        /// [120, 90, 60] and step 1 give 120 - (90 - 60) = 90, and the last step gives the full
        /// 120.
        /// </summary>
        public float GetBarStepValue(int step)
        {
            return GetBarMaxValue() - ((float)GeneralUpgrades.I.FuelFillrateUpgradeSteps[step].GenericValue - (float)GeneralUpgrades.I.FuelFillrateUpgradeSteps[GeneralUpgrades.I.FuelFillrateUpgradeSteps.Count - 1].GenericValue);
        }
        /// <summary>
        /// Seconds saved by step i compared with step i - 1; it reads index i - 1, so i must be at
        /// least 1. Example: i 1 with [120, 90, 60] gives 30, and any i at or past the count gives
        /// -1.
        /// </summary>
        public int GetStepValue(int i)
        {
            return i < GeneralUpgrades.I.FuelFillrateUpgradeSteps.Count ? GeneralUpgrades.I.FuelFillrateUpgradeSteps[i - 1].GenericValue - GeneralUpgrades.I.FuelFillrateUpgradeSteps[i].GenericValue : -1;
        }
        /// <summary>
        /// The same saving as GetStepValue, placed into FuelFillStepFormatting; it gives "0" for i
        /// at or past the step count.
        /// </summary>
        public string GetStepFormatting(int i)
        {
            return i < GeneralUpgrades.I.FuelFillrateUpgradeSteps.Count ? string.Format(GeneralUpgrades.I.FuelFillStepFormatting, (GeneralUpgrades.I.FuelFillrateUpgradeSteps[i - 1].GenericValue - GeneralUpgrades.I.FuelFillrateUpgradeSteps[i].GenericValue)) : "0";
        }
        /// <summary>
        /// Same lookup as GetUpgradeCost: coin cost while upgrading, gear cost otherwise, clamped
        /// at 0.
        /// </summary>
        public int GetCost()
        {
            if (ConditionCheck(OC_STATE_FLAGS.UPGRADING))
                return Mathf.Max(GeneralUpgrades.I.FuelFillrateUpgradeSteps[UpgradeStep].CoinUpgradeCost, 0);
            else
                return Mathf.Max(GeneralUpgrades.I.FuelFillrateUpgradeSteps[UpgradeStep].GearUpgradeCost, 0);
        }
        /// <summary>
        /// Turns the rate around so a faster refill fills more of the bar. Example: steps [120, 90,
        /// 60] and EverySeconds 90 give 120 - (90 - 60) = 90, and at 60 the bar reaches the full
        /// 120.
        /// </summary>
        public float GetBarCurrentValue()
        {
            return GeneralUpgrades.I && GeneralUpgrades.I.FuelFillrateUpgradeSteps != null && 0 < GeneralUpgrades.I.FuelFillrateUpgradeSteps.Count ? GetBarMaxValue() - (EverySeconds - GeneralUpgrades.I.FuelFillrateUpgradeSteps[GeneralUpgrades.I.FuelFillrateUpgradeSteps.Count - 1].GenericValue) : GeneralUpgrades.I.FallBackFillRate;
        }
        public string GetIconText()
        {

            // Formats as minutes and two-digit seconds. Example: 90 gives "1:30" and 45 gives
            // "0:45".
            var t = TimeSpan.FromSeconds(EverySeconds);
            return string.Format("{0}:{1}", Mathf.FloorToInt((float)t.TotalMinutes), t.Seconds.ToString("D2"));
        }

        /// <summary>
        /// Bar maximum is the first step's value, the slowest rate; GetMaxValue gives the same as
        /// an int.
        /// </summary>
        public float GetBarMaxValue()
        {
            return GeneralUpgrades.I && GeneralUpgrades.I.FuelFillrateUpgradeSteps != null && 0 < GeneralUpgrades.I.FuelFillrateUpgradeSteps.Count ? GeneralUpgrades.I.FuelFillrateUpgradeSteps[0].GenericValue : GeneralUpgrades.I.FallBackFillRate;
        }
        public int GetMaxValue()
        {
            return GeneralUpgrades.I && GeneralUpgrades.I.FuelFillrateUpgradeSteps != null && 0 < GeneralUpgrades.I.FuelFillrateUpgradeSteps.Count ? GeneralUpgrades.I.FuelFillrateUpgradeSteps[0].GenericValue : GeneralUpgrades.I.FallBackFillRate;
        }
        public float GetBarBaseOffset()
        {
            return GeneralUpgrades.I.BaseFillRateOffset;
        }

        public bool IsAbsolutes()
        {
            return true;
        }

        public UnityEngine.Sprite GetThumb()
        {
            return GeneralUpgrades.I.FuelFillrateIcon;
        }

        public PlayerData.Upgradable GetUpgradable()
        {
            return this;
        }

        public override int GetInitialPrice()
        {
            return 0;
        }

        public override CURRENCY_TYPE GetInitialCurrencyType()
        {
            return CURRENCY_TYPE.GEARS;
        }

        public int RequiredTrophiesToUnlock()
        {
            return 0;
        }

        public override int GetUpgradeCost()
        {
            if (ConditionCheck(OC_STATE_FLAGS.UPGRADING))
                return Mathf.Max(GeneralUpgrades.I.FuelFillrateUpgradeSteps[UpgradeStep].CoinUpgradeCost, 0);
            else
                return Mathf.Max(GeneralUpgrades.I.FuelFillrateUpgradeSteps[UpgradeStep].GearUpgradeCost, 0);
        }

        public override CURRENCY_TYPE GetUpgradeCurrencyType()
        {
            return CURRENCY_TYPE.GEARS;
        }
        /// <summary>
        /// The initial price is 0 gears, so this calls CanAffordAndBought with an amount of 0 and
        /// then adds BOUGHT.
        /// </summary>
        public override bool BuyUpgradable() { if (!CanAffordAndBought(GetInitialCurrencyType(), GetInitialPrice())) return false; AddState(OC_STATE_FLAGS.BOUGHT); return true; }

        public bool IsUnlocked()
        {
            return true;
        }

        public bool GetComingSoon()
        {
            return false;
        }

        public bool IsNextUnlock()
        {
            return false;
        }

        public override void GiveBuyPopup()
        {
            Delegator.I.TryGiveGenericBuyPopup(this);
        }

        public override void GiveUpgradePopup()
        {
            Delegator.I.TryGiveGenericBuyPopup(this);
        }

        public override void GiveRushPopup()
        {
            Delegator.I.TryGiveGenericBuyPopup(this);
        }

        public UnityEngine.Sprite GetLockedSprite()
        {
            return null;
        }

        /// <summary>
        /// Lets the object stand in for its current refill interval in seconds.
        /// </summary>
        public static implicit operator int(PlayerFuelFillRate value)
        {
            return value.EverySeconds;
        }
    }
    /// <summary>
    /// Bucketed levels that are unlockable and has ugprading
    /// </summary>
    [Serializable]
    [Unlock(typeof(PlayerData.LevelUnlock))]
    public class LevelUnlock
    {
        public string CampaignID;
        public int LevelNumber;
        public bool LastUnlock;
        public bool FirstTime;
        public int FirstStars;

        /// <summary>
        /// Only the campaign ID and level number must be passed; the other three fields default to
        /// false, false and 0.
        /// </summary>
        public LevelUnlock(string id, int level, bool lastUnlock = false, bool firstTime = false, int firstStars = 0)
        {
            CampaignID = id;
            LevelNumber = level;
            LastUnlock = lastUnlock;
            FirstTime = firstTime;
            FirstStars = firstStars;
        }
    }
    /// <summary>
    /// Level sores per player
    /// </summary>
    [Serializable]
    public class PlayerLevelScore
    {
        public string CampaignID = "LE_CAMPAGNE";
        public int LevelNumber;
        public int Stars;
        public int HighScore;

        /// <summary>
        /// The constructor always overwrites the default CampaignID with campID.
        /// </summary>
        public PlayerLevelScore(string campID, int levelNumber, int stars, int score)
        {
            LevelNumber = levelNumber;
            Stars = stars;
            HighScore = score;
            CampaignID = campID;
        }
    }

    [Unlock(typeof(StarsEarned))]
    public class StarsEarned
    {
        public int LevelNumber;

        /// <summary>
        /// Stores only the level number.
        /// </summary>
        public StarsEarned(int level)
        {
            LevelNumber = level;
        }
    }
}
