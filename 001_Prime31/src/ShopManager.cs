/*
 * Runs the in-game shop: it opens or reuses a shop panel, routes real-money purchases through
 * IAPManager, spends coins on fuel, gears and tricks, and times one special offer at a time.
 * findSpecialOffer puts at most one offer into currentSpecial: first a 48-hour starter offer timed
 * from when the player first qualifies, otherwise a server offer that is inside its start and end
 * times. closeSpecial then counts that offer down. isShopping keeps IAP marked unavailable while a
 * purchase or a reward delivery runs, and IAPShoppingProcessed and the end of sendRewards clear
 * it. ShopActivity is stored on the player and saved on every write; it records the last special
 * index seen or used, so the badge stays hidden until a different offer starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopManager : MonoBehaviour {

    public bool debugShowSpecial = false;

    public GameObject ShopPanelPrefab;

    public GameObject FuelShopPanel;

    public SpecialOffer[] SpecialOffers;
    public ShopItem[] coins;
    public ShopItem[] fuels;
    public ShopItem[] gears;
    public ShopItem[] tricks;

    /// <summary>
    /// Created on the first successful loadShop and reused after that; it stays null until then.
    /// </summary>
    private GameObject shopPanel;

    /// <summary>
    /// True while a purchase or offer delivery is in progress; SetIAPAvailability reports IAP as
    /// unavailable during that time.
    /// </summary>
    private bool isShopping = false;
    public bool IsShopping
    {
        get { return isShopping; }
    }

    /// <summary>
    /// Singleton set by the first Awake; later instances only log an error and never replace it.
    /// </summary>
    public static ShopManager I;

    /// <summary>
    /// Recomputed by SetIAPAvailability and reset to false in Awake; OnIAPAvailabilityChange
    /// listeners read it after each recompute.
    /// </summary>
    public static bool isIAPAvailable;
    public static event Action OnIAPAvailabilityChange;

    public static event Action OnShopClosed;


    /// <summary>
    /// Index into SpecialOffers of the running special, or -1 when none runs.
    /// </summary>
    private int currentSpecial = -1;
    /// <summary>
    /// Receives whether the special badge should show; SetSpecialAvailability forces false when no
    /// special runs or the running one equals ShopActivity.
    /// </summary>
    public Action<bool> ShopSpecialChange;

    /// <summary>
    /// Button that started the last coin or special purchase; ShowCoins uses it as the particle
    /// origin.
    /// </summary>
    private GameObject clickedButton = null;
    /// <summary>
    /// Reads -1 when there is no data master or player, and writes are dropped in that case; each
    /// write that does go through saves the player at once.
    /// </summary>
    private int ShopActivity
    {
        get {
            if(DataMaster.I != null && DataMaster.I.CurrentPlayer != null)
            {
                return DataMaster.I.CurrentPlayer.ShopActivity;
            }
            else return -1;
        }
        set
        {
            if (DataMaster.I != null && DataMaster.I.CurrentPlayer != null)
            {
                DataMaster.I.CurrentPlayer.ShopActivity = value;
                DataMaster.I.SavePlayer();
            }
        }
    }

    private void Awake()
    {
        isIAPAvailable = false;
        if (I == null)
        {
            I = this;
        }
        else
        {
            Debug.LogError("There is already a ShopManager in " + I.gameObject.name);
        }
    }

    // Use this for initialization
    void Start () {
        if (FuelShopPanel)
        {
            FuelShopPanel.SetActive(false);
        }

        // Runs before any shop opening, so coin and special prices show a loading label and count
        // as unavailable until store data fills them in.
        defaultPriceTexts();
        Delegator.I.OnOpenShop += OpenShop;
        // A special offer is re-checked after each finished level, so it can start as soon as the
        // player has more than 3 unlocked levels.
        Delegator.I.OnLevelFinished += findSpecialOffer;
    }

    /// <summary>
    /// Marks each special as owned when its productID is in the player's local receipt list; used
    /// only when IAPManager reports no receipts.
    /// </summary>
    void checkLocalReceipts()
    {
        foreach(SpecialOffer so in SpecialOffers)
        {
            so.hasReceipt = DataMaster.I.CurrentPlayer.LocalReciepts.Contains(so.productID);
        }
    }

    public void SetIAPAvailability()
    {
        // IAP counts as available only when the store is initialized and no purchase is running.
        isIAPAvailable = (IAPManager.I.IsInitialized() && !isShopping);
        if (OnIAPAvailabilityChange != null)
        { OnIAPAvailabilityChange(); }
        if (!IAPManager.HasReceipts) { checkLocalReceipts(); }
        findSpecialOffer();
    }

    /// <summary>
    /// Called when a store purchase ends; a failure plays negative feedback if the panel exists,
    /// then the lock is released and availability is recomputed.
    /// </summary>
    public void IAPShoppingProcessed(bool wasSuccess = true)
    {
        if (!wasSuccess && shopPanel != null)
        {
            shopPanel.GetComponent<UIShop>().PlayNegative();
        }
        isShopping = false;
        SetIAPAvailability();
        
    }

    public bool IsShopPanelOpen()
    {
       return shopPanel != null && shopPanel.activeSelf;
    }

    void findSpecialOffer()
    {
        // Only one special runs at a time; it stays until closeSpecial or sendRewards sets
        // currentSpecial back to -1.
        if (currentSpecial >= 0) { return; }
        if ( SpecialOffers.Length > 0 &&
            SpecialOffers[0] != null &&
            DataMaster.I.CurrentPlayer.UnlockedLevels.Count > 3 &&
            SpecialOffers[0].isAvailableInStore &&
            !SpecialOffers[0].hasReceipt)
        {
            // Zero means the starter clock has not started; it is set and saved the first time the
            // conditions hold, so the 48-hour window survives restarts.
            if (DataMaster.I.CurrentPlayer.StartterOfferTick == 0)
            {
                DataMaster.I.CurrentPlayer.StartterOfferTick = DataMaster.UtcNow.Ticks;
                DataMaster.I.SavePlayer();
            }
            
            // Remaining seconds = 172800 (48 h) minus the seconds elapsed since the saved tick;
            // e.g. 10 hours in gives 172800 - 36000 = 136800.
            SpecialOffers[0].timeLeft = (float)TimeSpan.FromHours(48).TotalSeconds - (float)TimeSpan.FromTicks(DataMaster.UtcNow.Ticks- DataMaster.I.CurrentPlayer.StartterOfferTick).TotalSeconds;
            // A local receipt forces timeLeft to -1, so the starter offer is skipped even when
            // hasReceipt was not set.
            if(DataMaster.I.CurrentPlayer.LocalReciepts.Contains(SpecialOffers[0].productID))
            {
                SpecialOffers[0].timeLeft = -1;
            }
            // After the window has passed, timeLeft is negative and control falls through to the
            // server-offer check.
            if(SpecialOffers[0].timeLeft > 0)
            {
                currentSpecial = 0;
                StartCoroutine(closeSpecial(SpecialOffers[currentSpecial].timeLeft));
                return;
            }
        }

        if (DataMaster.I.CurrentPlayer.UnlockedLevels.Count > 3 && IAPManager.I.serverOffer != null && IAPManager.I.serverOffer.offer > 0 && SpecialOffers != null)
        {

            int j;
            // Linear search for the offer whose productID matches the server's offerID; with no
            // match, j ends equal to Length and the next check rejects it.
            for (j = 0; j < SpecialOffers.Length; j++)
            {
                if (IAPManager.I.serverOffer.offerID == SpecialOffers[j].productID)
                {
                    break;
                }
            }

            if(j < SpecialOffers.Length && SpecialOffers[j] != null && SpecialOffers[j].isAvailableInStore)
            {
                if(DataMaster.I.CurrentPlayer.LocalReciepts.Contains(SpecialOffers[j].productID))
                {
                    return;
                }
                DateTime StartDT = DateTime.Parse(IAPManager.I.serverOffer.startTime);
                DateTime EndDT = DateTime.Parse(IAPManager.I.serverOffer.endTime);
                // The server offer runs only while the current UTC time is strictly between the
                // parsed start and end times.
                if (StartDT < DataMaster.UtcNow && EndDT > DataMaster.UtcNow)
                    {
                        currentSpecial = j;
                    // Time left is end minus now, in seconds; an end time 2 hours away gives 7200.
                    SpecialOffers[currentSpecial].timeLeft = (float)TimeSpan.FromTicks(EndDT.Ticks - DateTime.UtcNow.Ticks).TotalSeconds;
                    StartCoroutine(closeSpecial(SpecialOffers[currentSpecial].timeLeft));
                }
            }
           }
    }

    public SpecialOffer GetSpecialOffer()
    {
        // Returns null when currentSpecial is -1 or outside the array.
        if(SpecialOffers != null && SpecialOffers.Length > currentSpecial && currentSpecial >= 0)
        {
            return SpecialOffers[currentSpecial];
        }
        return null;
    }

    public bool HasSpecial()
    {
        return (currentSpecial >= 0);
    }

    public bool ShowSpecialExlamation()
    {
        // True only while a special runs that the player has not yet seen, meaning its index
        // differs from ShopActivity.
        return (HasSpecial() && currentSpecial != ShopActivity);
    }

    public void SetSpecialAvailability(bool b)
    {
        if (currentSpecial < 0 || currentSpecial == ShopActivity)
        { b = false; }
        if (ShopSpecialChange != null)
        { ShopSpecialChange(b); }

    }

    /// <summary>
    /// Shows the badge, then counts down once per real-time second, so it is unaffected by
    /// Time.timeScale. It stops when time runs out, when the offer gains a receipt, or when another
    /// path clears currentSpecial. If the special is still set at that point, it is marked as seen
    /// and cleared. The countdown uses its own copy of the time, so timeLeft is not decremented.
    /// </summary>
    IEnumerator closeSpecial(float wait)
    {
        if (currentSpecial >= 0)
        {
            SetSpecialAvailability(true);
            while (wait > 0 && currentSpecial >= 0 && !SpecialOffers[currentSpecial].hasReceipt)
            {
                yield return new WaitForSecondsRealtime(1f);
                wait -= 1;
            }
            if (currentSpecial >= 0)
            {
                ShopActivity = currentSpecial;
                currentSpecial = -1;
                SetSpecialAvailability(false);
            }
        }
    }

    /// <summary>
    /// Handler for the delegator's open-shop event; it does nothing when no panel prefab is
    /// assigned.
    /// </summary>
    private void OpenShop(int tab = 0) {
        debugShowSpecial = false;
        if (ShopPanelPrefab == null)
        {
            return;
        }

        StartCoroutine(loadShop(tab));
    }

    public void OpenFuelShop(int pos, int fuelCost = 0)
    {
        if (FuelShopPanel != null)
        {
            FuelShopPanel.SetActive(true);
            // Moves the fuel panel to the last sibling position so it draws above the other UI,
            // then passes pos and fuelCost to its setup.
            FuelShopPanel.transform.SetAsLastSibling();
            FuelShopPanel.GetComponent<UIShopFuel>().Setup(pos, fuelCost);
        }
    }

    IEnumerator loadShop(int tab = 0)
    {
        // Initializes the store on demand behind a loading screen, polling each frame until init
        // succeeds or reports an error.
        if (!IAPManager.I.isInited)
        {
            DataMaster.I.LoadingCanvas.EnableLoadingScreen();
            IAPManager.I.Init();
            while (!IAPManager.I.IsInitialized() && !IAPManager.I.hasInitError)
            {
                yield return null;
            }
        }
            DataMaster.I.LoadingCanvas.DisableLoadingScreen();
            // On an init error, only a no-network popup is shown and the panel is not opened.
            if (IAPManager.I.hasInitError) {
                Delegator.I.TryGivePopup("POPUP_INFO", "ID_NO_NETWORK");
            }
            else
            {
                if (shopPanel != null)
                {
                    shopPanel.SetActive(true);
                }
                else
                {
                    shopPanel = Instantiate(ShopPanelPrefab, Vector3.zero, Quaternion.identity);
                    if (shopPanel != null)
                    {
                        // worldPositionStays is false, so the panel keeps its prefab's local
                        // layout under this object.
                        shopPanel.transform.SetParent(transform, false);
                    }
                }
                // Opening the shop while a special runs marks that special as seen, so the badge
                // hides below and stays hidden.
                if (currentSpecial > - 1)
                {
                    ShopActivity = currentSpecial;
                }
                SetSpecialAvailability(false);
                
                shopPanel.GetComponent<UIShop>().GoToTab(tab);
            GameUIInformationDisplay.I.SetLast();
            }
    }

    /// <summary>
    /// Raises OnShopClosed, then passes the special index and its remaining whole seconds to the
    /// notification helper; with no special running, it passes -1 and 0.
    /// </summary>
    public void ShopClosed()
    {
        if (OnShopClosed != null)
        {
            OnShopClosed();
        }
        int timetosend = 0;
        if (currentSpecial >= 0)
        {
            timetosend = Mathf.FloorToInt(SpecialOffers[currentSpecial].timeLeft);
        }
        PushNotificationsHelper.SpecielOfferEnding(currentSpecial, timetosend);
    }

    /// <summary>
    /// Used on buying special offers, regular coins are packs/pills and are handled elsewhere
    /// </summary>
    /// <param name="offer"></param>
    public void TryToBuySpecialOffer(SpecialOffer offer, GameObject o)
    {
        // Network is checked before payment permission; either failure plays negative feedback and
        // shows a warning popup.
        if (!IAPManager.I.hasNetwork)
        {
            showNoNet();
            return;
        }
        if (IAPManager.I.canMakePayments)
        {
            // The lock is set and availability recomputed before calling the store, so IAP-driven
            // UI sees the purchase in progress.
            clickedButton = o;
            isShopping = true;
            SetIAPAvailability();
            if (IAPManager.I != null)
            {
                IAPManager.I.TryShopSpecialOffer(offer);
            }
        }
        else
        {
            showRestricted();

        }
    }
    /// <summary>
    /// Used on buying coins or pills, special offers should be handled elsewhere
    /// </summary>
    /// <param name="i">Position in array of products</param>
    public void TryToBuyCoins(int i, GameObject o)
    {
        if (!IAPManager.I.hasNetwork)
        {
            showNoNet();
            return;
        }
        if (IAPManager.I.canMakePayments)
        {
            clickedButton = o;
            // An invalid index returns silently, after clickedButton has already been stored.
            if (i < 0 || i > coins.Length -1) { return; }

            // Only packs with a positive value and a non-empty product ID are sent to the store.
            if (coins[i].value > 0 && coins[i].productID != string.Empty)
            {
                isShopping = true;
                SetIAPAvailability();
                if (IAPManager.I != null)
                {
                    IAPManager.I.TryShopCoins(coins[i].productID);
                }
            }
        }
        else
        {
            showRestricted();
        }
    }

    /// <summary>
    /// Succeeds only for a valid index, a positive value and enough coins. It deducts the price,
    /// truncated to int, through a negative SetCoins (price 50 gives SetCoins(-50, true)), then
    /// saves. Fuel itself is not added in this method.
    /// </summary>
    public bool TryBuyFuel(int i)
    {
        if (i < 0 || i > fuels.Length-1) { return false; }

        if (fuels[i].value > 0 && Delegator.I.HasCoins((int)fuels[i].price))
        {
            Delegator.I.SetCoins((int)(-fuels[i].price), true);
            AnalyticsHandler.I.TrySendToGameAnalytics("Shop:BoughtFuel" + fuels[i].value );
            DataMaster.I.SavePlayer();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same checks and coin deduction as TryBuyFuel, applied to the gears array.
    /// </summary>
    public bool TryBuyGears(int i)
    {
        if (i < 0 || i > gears.Length -1 ) { return false; }

        if (gears[i].value > 0 && Delegator.I.HasCoins((int)gears[i].price))
        {
            Delegator.I.SetCoins((int)(-gears[i].price), true);
            AnalyticsHandler.I.TrySendToGameAnalytics("Shop:BoughtGears" + gears[i].value );
            DataMaster.I.SavePlayer();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same as TryBuyFuel for tricks, except that the analytics event names the item's ItemNameID
    /// instead of its value.
    /// </summary>
    public bool TryBuyTricks(int i)
    {
        if (i < 0 || i > tricks.Length-1) { return false; }

        if (tricks[i].value > 0 && Delegator.I.HasCoins((int)tricks[i].price))
        {
            Delegator.I.SetCoins((int)(-tricks[i].price), true);
            AnalyticsHandler.I.TrySendToGameAnalytics("Shop:BoughtTricks:" + tricks[i].ItemNameID);
            DataMaster.I.SavePlayer();
            return true;
        }
       
        return false;
    }

    /// <summary>
    /// Coin packs and specials wait for store prices and start as loading and unavailable; fuel,
    /// gear and trick prices are local coin costs and are shown directly as numbers.
    /// </summary>
    void defaultPriceTexts()
    {
        int i = 0;
        string txt = Translation.Translate("GENERIC_LOADING_LABEL");
        for (i = 0; i < coins.Length; i++)
        {
            coins[i].priceText = txt;
            coins[i].isAvailable=false;
        }

        for (i = 0; i < fuels.Length; i++)
        {
            
            fuels[i].priceText = string.Empty + fuels[i].price;
        }

        for (i = 0; i < gears.Length; i++)
        {
            gears[i].priceText = string.Empty + gears[i].price;
        }

        for (i = 0; i < tricks.Length; i++)
        {
            tricks[i].priceText = string.Empty + tricks[i].price;
        }

        if (SpecialOffers != null)
        {
            for (i = 0; i < SpecialOffers.Length; i++)
            {
                SpecialOffers[i].priceText = txt;
                SpecialOffers[i].isAvailableInStore = false;
            }
        }
    }

    /// <summary>
    /// Delivers a bought special's items only when a special is running and IAPManager reports
    /// IsValid; otherwise it only logs.
    /// </summary>
    public void ShowOffer(SpecialOffer offer)
    {
        if (currentSpecial > -1)
        {
            if (offer == null || offer.Items == null) { return; }
            if (IAPManager.I.IsValid)
            {
                StartCoroutine(sendRewards(offer));
            }
        }
        else
        {
            Debug.Log("Failed to \"send\" reward " + currentSpecial);
        }
    }

    /// <summary>
    /// Holds the shopping lock for the whole delivery. It records the receipt locally (warning if
    /// it already exists) and marks the special as used in ShopActivity. All reads of
    /// SpecialOffers[currentSpecial] must come before currentSpecial is reset to -1.
    /// </summary>
    IEnumerator sendRewards(SpecialOffer offer)
    {
        isShopping = true;
        SetIAPAvailability();

        SpecialOffers[currentSpecial].hasReceipt = true;
        if (DataMaster.I.CurrentPlayer.LocalReciepts.Contains(SpecialOffers[currentSpecial].productID))
        {
            Debug.LogWarning("Reciept already exists for " + SpecialOffers[currentSpecial].productID);
        }
        else
        {
            DataMaster.I.CurrentPlayer.LocalReciepts.Add(SpecialOffers[currentSpecial].productID);
        }
        ShopActivity = currentSpecial;
        currentSpecial = -1;
        SetSpecialAvailability(false);
        // One reward object is reused for every item; its type and number are overwritten for each
        // item.
        SpinnerRewards.SpinnerReward r = new SpinnerRewards.SpinnerReward();
        r.origin = shopPanel.gameObject;

        for (int i = 0; i < offer.Items.Length; i++)
        {           
            
            if(offer.Items[i] != null)
            {
                switch (offer.Items[i].Type)
                {
                    case RewardType.COIN:
                        r.reward = SpinnerRewards.Rewards.Coin;
                        r.number = offer.Items[i].Count;
                        SpinnerRewards.TryGiveReward(r);
                        break;
                    case RewardType.GEAR:
                        r.reward = SpinnerRewards.Rewards.Gear;
                        r.number = offer.Items[i].Count;
                        SpinnerRewards.TryGiveReward(r);
                        break;
                    case RewardType.FUEL:
                        r.reward = SpinnerRewards.Rewards.Fuel;
                        r.number = offer.Items[i].Count;
                        SpinnerRewards.TryGiveReward(r);
                        break;
                    case RewardType.FUELTANK:
                        // Raises MaxFuel only when the item's count is higher, then tops fuel up
                        // by the difference; e.g. MaxFuel 150 with 40 fuel gives a 110 fuel
                        // reward.
                        if (DataMaster.I.CurrentPlayer.MaxFuel.MaxFuel < offer.Items[i].Count)
                        {
                            DataMaster.I.CurrentPlayer.MaxFuel.MaxFuel = offer.Items[i].Count;
                            DataMaster.I.CurrentPlayer.MaxFuel.UpgradeStep = 15;
                            GameUIInformationDisplay.I.setFuelText(DataMaster.I.CurrentPlayer.Fuel);
                            r.reward = SpinnerRewards.Rewards.Fuel;
                            r.number = DataMaster.I.CurrentPlayer.MaxFuel.MaxFuel - DataMaster.I.CurrentPlayer.Fuel;
                            if(r.number > 0)
                            {
                                SpinnerRewards.TryGiveReward(r);
                            }
                            DataMaster.I.SavePlayer();
                        }
                        break;
                    case RewardType.POTATO:
                        r.reward = SpinnerRewards.Rewards.Potato;
                        r.number = offer.Items[i].Count;
                        SpinnerRewards.TryGiveReward(r);
                        break;
                    case RewardType.HEATING:
                        // ShopActivity was just set to the consumed special's index, so this
                        // unlock runs only when that index is above 0, which excludes the starter
                        // offer at index 0.
                        if(ShopActivity > 0)
                        {
                            DataMaster.I.ForceUnlockByID("TRICK_HEATING");                            
                        }
                        r.reward = SpinnerRewards.Rewards.Heat;
                        r.number = offer.Items[i].Count;
                        SpinnerRewards.TryGiveReward(r);
                        break;
                    case RewardType.PIANO:
                        if (ShopActivity > 0)
                        {
                            DataMaster.I.ForceUnlockByID("TRICK_PIANO");                           
                        }
                        r.reward = SpinnerRewards.Rewards.Piano;
                        r.number = offer.Items[i].Count;
                        SpinnerRewards.TryGiveReward(r);
                        break;
                    default:
                        break;
                }

            }
            // Waits 1.5 scaled seconds between items while the panel exists, so each reward can
            // play before the next.
            if (shopPanel)
            {
                yield return new WaitForSeconds(1.5f);
            }
        }
        if (shopPanel)
        {
            shopPanel.GetComponent<UIShop>().RemoveSpecial();
        }
       
        isShopping = false;
        SetIAPAvailability();
    }

    public void ShowCoins(int i)
    {
        MissionRewardUI.RewardObject r = new MissionRewardUI.RewardObject();
        r.shuriken = "COIN_MISSION_REWARD";

        // Needs the coin particle effect and valid IAP. Particles fly from the clicked purchase
        // button to the coin counter for coins[i].value, and the counter runs once they arrive.
        if (UIParticleHandler.I.FindShuriken(r.shuriken) && IAPManager.I.IsValid)
        {
            r.origin = clickedButton;
            r.reward = MissionRewardUI.Reward.Coin;
            r.number = I.coins[i].value;
            r.target = GameUIInformationDisplay.I.coinTarget;
            ParticleController pc;
            UICounterHandler.Counter c = UICounterHandler.Counter.Coin;
            UIParticleHandler.I.InitShuriken(r.shuriken, "MapCamera", out pc);
            pc.OnParticleReachedTarget += StartCoinCounter;
            TryGiveValue(r, c, pc);
        }
    }

    public void ShowFuel(int i, GameObject o)
    {
        MissionRewardUI.RewardObject r = new MissionRewardUI.RewardObject();
        r.shuriken = "FUEL_MISSION_REWARD";

        if (UIParticleHandler.I.FindShuriken(r.shuriken))
        {
            r.origin = o;
            r.reward = MissionRewardUI.Reward.Fuel;
            r.number = I.fuels[i].value;
            r.target = GameUIInformationDisplay.I.fuelTarget;
            ParticleController pc;
            UICounterHandler.Counter c = UICounterHandler.Counter.Fuel;
            UIParticleHandler.I.InitShuriken(r.shuriken, "MapCamera", out pc);
            // Falls back to the main camera when no emitter could be created on the map camera.
            if (pc == null)
            {
                UIParticleHandler.I.InitShuriken(r.shuriken, "Main Camera", out pc);
            }
            if(pc != null)
            { 
            pc.OnParticleReachedTarget += StartFuelCounter;
            TryGiveValue(r, c, pc);
            }
        }
    }

    public void ShowGears(int i, GameObject o)
    {
        MissionRewardUI.RewardObject r = new MissionRewardUI.RewardObject();
        r.shuriken = "GEAR_MISSION_REWARD";

        if (UIParticleHandler.I.FindShuriken(r.shuriken))
        {
            r.origin = o;
            r.reward = MissionRewardUI.Reward.Gear;
            r.number = I.gears[i].value;
            r.target = GameUIInformationDisplay.I.gearTarget;
            ParticleController pc;
            UICounterHandler.Counter c = UICounterHandler.Counter.Gear;
            UIParticleHandler.I.InitShuriken(r.shuriken, "MapCamera", out pc);
            pc.OnParticleReachedTarget += StartGearCounter;
            TryGiveValue(r, c, pc);
        }
    }

    public void ShowTrick(int i, GameObject o)
    {
        GeneralRewarder.GeneralReward r = new GeneralRewarder.GeneralReward();
        // Trick indices 0, 1 and 2 map to Potato, Heat and Piano; any other index keeps the
        // default reward type but still reads tricks[i].value.
        switch (i)
        {
            case 0:
                r.reward = GeneralRewarder.Reward.Potato;
                break;
            case 1:
                r.reward = GeneralRewarder.Reward.Heat;
                break;
            case 2:
                r.reward = GeneralRewarder.Reward.Piano;
                break;
            default:
                break;
        }
        r.amount = tricks[i].value;
        GeneralRewarder.TryGiveReward(r);
             
    }

    

    /// <summary>
    /// Returns false and does nothing if either argument is null. Otherwise it queues the amount on
    /// the counter and aims the emitter from the origin to the target; with no origin it uses
    /// screen centre, e.g. (960, 540, 0) on 1920x1080. The emitter then starts with a lifetime of
    /// 10 and auto-destroy.
    /// </summary>
    static bool TryGiveValue(MissionRewardUI.RewardObject aRewardObject, UICounterHandler.Counter aCounter, ParticleController aParticleController)
    {
        if ((aRewardObject != null) && (aParticleController != null))
        {
            GameObject target = aRewardObject.target;
            GameObject origin = aRewardObject.origin;
            UICounterHandler.I.AddNewAmount(aCounter, aRewardObject.number);           

            if (origin != null)
            {
                aParticleController.SetOriginLocalPosition(origin.transform.position);
            }
            else
            {
                aParticleController.SetOriginLocalPosition(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
            }

            aParticleController.SetTargetLocalPosition(target.transform.position);

            aParticleController.TargetAmount = aRewardObject.number;
            UICounterHandler.I.StartScaling(aCounter);
            aParticleController.StartEmiter(aLifeTime: 10, aDestroy: true);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Each counter handler unsubscribes itself first, so its counter starts only once per
    /// controller, and counts up to the controller's TargetAmount.
    /// </summary>
    static private void StartCoinCounter(ParticleController aController)
    {
        aController.OnParticleReachedTarget -= StartCoinCounter;

        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Coin, aController.TargetAmount);
    }

    static private void StartFuelCounter(ParticleController aController)
    {
        aController.OnParticleReachedTarget -= StartFuelCounter;

        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Fuel, aController.TargetAmount);
    }

    static private void StartGearCounter(ParticleController aController)
    {
        aController.OnParticleReachedTarget -= StartGearCounter;

        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Gear, aController.TargetAmount);
    }

    /// <summary>
    /// Plays negative feedback on the shop panel and shows the payment-restricted warning.
    /// </summary>
    void showRestricted()
    {

        shopPanel.GetComponent<UIShop>().PlayNegative();
        Delegator.I.TryGivePopup("POPUP_WARNING", "ID_IOS_IAP_RESTRICTED");
    }

    void showNoNet()
    {
        shopPanel.GetComponent<UIShop>().PlayNegative();
        Delegator.I.TryGivePopup("POPUP_WARNING", "ID_NO_NETWORK");
    }

}
