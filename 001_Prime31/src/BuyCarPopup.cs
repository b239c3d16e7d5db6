/*
 * Shows a popup for buying, upgrading or rushing one owned car, then carries out that action when
 * the button is pressed. SetupPopup is installed as Delegator's OnCarBuyPopup handler in Start. It
 * looks up the car, stores the currency, popup type and owned car, fills the texts for that type,
 * sets the cost and colours it through InitCurrency. OnClickButterino reads the stored type and
 * calls BuyUpgradable, StartUpgrade or RushUpgrade on the owned car, and closes the popup only
 * when that call returns true. Update closes a rush popup once the car loses its UPGRADING flag,
 * so SetupPopup must have run before the popup is active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyCarPopup : PopupCurrencyBase
{
    public GameObject BuyDescriptiveText;

    [Header("Text references")]
    public Text Title;
    public Text Name;
    [Header("Will be only used if it has performance")]
    public RectTransform PerformanceRoot;
    public Text Performance;
    public Image CarImage;

    [Header("Currency spriterino")]
    public GameObject CoinObject;
    public GameObject GearObject;

    [Header("Le-Button")]
    public Button BuyButton;
    public Text Functionality;

    public TimedProgressBar TimeBar;

    [Header("How long the upgrade will take")]
    public GameObject StaticRemainingRoot;
    public Text StaticTimeRemaining;

    [Header("Translations")]
    public string Rush = "ID_RUSH_CONFIRMATION";
    public string Buy = "ID_BUY_CONFIRMAITON";
    public string Upgrade = "ID_UPGRADE_CONFIRMATION";

    private POPUP_TYPE type;
    private PlayerData.OwnedCar ownedcar;
    private Car carRef;

    public RushCostChecker checker;

    private void Start ()
    {
        // The handler is assigned with =, so it replaces any other OnCarBuyPopup handler. The
        // popup then hides itself and only appears when that delegate is invoked.
        Delegator.I.OnCarBuyPopup = SetupPopup;
        BuyButton.onClick.AddListener(OnClickButterino);
        gameObject.SetActive(false);
    }

    private void Update ()
    {
        // if we are rushing and the upgrade is no longer running, close the popup
        if (type == POPUP_TYPE.RUSH)
            if (!ownedcar.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING))
                gameObject.SetActive(false);
    }

    /// <summary>
    /// oc must be non-null because its ObjectID is read right away. If the car lookup fails, the
    /// method returns before the popup is activated, so nothing is shown and the previous type,
    /// cost and owned car stay in place.
    /// </summary>
    public void SetupPopup(CURRENCY_TYPE _currency, POPUP_TYPE _type, PlayerData.OwnedCar oc)
    {
        carRef = Delegator.I.TryGetCarContainer().GetCar(oc.ObjectID);
        if (carRef == null)
        {
            Debug.LogError("Car was null @ " + oc.ObjectID);
            return;
        }

        PopupSound();

        // enable
        gameObject.SetActive(true);
        // The rush-cost checker and the progress bar are bound to the same owned car the buttons
        // will act on.
        checker.Setup(oc);
        TimeBar.SetupBar(oc, null);

        CarImage.sprite = carRef.CarUnlockedImage;

        this.currency = _currency;
        this.type = _type;
        this.ownedcar = oc;

        // Iconz - Money mod?
        CoinObject.SetActive(this.currency == CURRENCY_TYPE.COINS);
        GearObject.SetActive(this.currency == CURRENCY_TYPE.GEARS);

        Name.text = Translation.Translate(carRef.Data.CarName);

        if (_type == POPUP_TYPE.UPGRADE)
        {
            Title.text = Translation.Translate(Upgrade);
            // The upgrade entry is indexed by the current UpgradeStep, so the popup shows what the
            // next upgrade adds. For example, at step 2 it shows "+" followed by
            // Upgrades[2].Performance. UpgradeStep must be a valid index into Upgrades.
            Performance.text = string.Format("+{0}", carRef.Data.Upgrades[oc.UpgradeStep].Performance);

            // Upgrade culkprit
            if (_currency == CURRENCY_TYPE.GEARS)
                cost = carRef.Data.Upgrades[ownedcar.UpgradeStep].GearUpgradeCost;
            else if (_currency == CURRENCY_TYPE.COINS)
                cost = carRef.Data.Upgrades[ownedcar.UpgradeStep].CoinUpgradeCost;

            // Upgrade time
            StaticRemainingRoot.SetActive(true);
            UpgradeTime uT = carRef.Data.Upgrades[oc.UpgradeStep].UpgradeTime;
            // The TimeSpan is built from the upgrade entry's day, hour, minute and second fields.
            // For example, 0, 1, 30, 0 gives one and a half hours, which is shown under the
            // translated heading on a new line.
            StaticTimeRemaining.text = Translation.Translate("ID_UPGRADE_TIME") + "\n" + DataMaster.I.TimeSpanToText(new TimeSpan(uT.Days, uT.Hours, uT.Minutes, uT.Seconds), true);

            if (Functionality)
                Functionality.text = Translation.Translate("ID_UPGRADE");
        }
        else if (_type == POPUP_TYPE.BUY)
        {
            Title.text = Translation.Translate(Buy);
            Performance.text = oc.CarPerformance.ToString();

            // For a currency other than coins or gears, the upgrade branch leaves cost unchanged,
            // while the buy branch always uses BuyPrice.
            cost = carRef.Data.BuyPrice;

            StaticRemainingRoot.SetActive(false);

            if (Functionality)
                Functionality.text = Translation.Translate("ID_BUY");
        }
        else if (_type == POPUP_TYPE.RUSH)
        {
            Title.text = Translation.Translate(Rush);
            // Cost update will be done by the checker
            cost = oc.GetRushCost();

            StaticRemainingRoot.SetActive(false);

            if (Functionality)
                Functionality.text = Translation.Translate("ID_RUSH");
        }

        if (BuyDescriptiveText)
            BuyDescriptiveText.SetActive(_type == POPUP_TYPE.BUY);
        // Cost is written here as a plain integer, after whichever branch set it.
        Cost.text = cost.ToString();

        // set the current one as last
        base.transform.SetAsLastSibling();
        // InitCurrency runs last because it compares the freshly set cost against the balance of
        // the freshly set currency.
        InitCurrency();
    }

    private void OnClickButterino()
    {
        if (type == POPUP_TYPE.UPGRADE)
            UpgradeCar();
        else if (type == POPUP_TYPE.BUY)
            BuyCar();
        else if (type == POPUP_TYPE.RUSH)
        {
            // last time let's check that we haven't changed the price in the meantime.
            cost = checker.target.GetRushCost();
            // RushCar uses the owned car's RushUpgrade and closes only if that returns true.
            RushCar();
        }
    }

    private void BuyCar()
    {
        if (ownedcar.BuyUpgradable())
            gameObject.SetActive(false);
    }

    private void RushCar()
    {
        if (ownedcar.RushUpgrade())
            gameObject.SetActive(false);
    }

    private void UpgradeCar()
    {
        // The tutorial manager decides, from the button object, whether StartUpgrade is forced.
        // The popup closes only on a true result.
        if (ownedcar.StartUpgrade(TutorialManager.I.CanGarageForceUpgrade(BuyButton.gameObject)))
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Checks the balance of the current currency, returns false without spending if it is short,
    /// and otherwise deducts by passing the negative cost to SetCoins or SetCurrency. For a
    /// currency that is neither coins nor gears, it returns true without spending.
    /// </summary>
    private bool CurrencyCheck()
    {
        // do the money check
        if (currency == CURRENCY_TYPE.COINS)
        {
            if (!Delegator.I.HasCoins(cost))
                return false;
        }
        else if (currency == CURRENCY_TYPE.GEARS)
        {
            if (!Delegator.I.HasCurrency(cost))
                return false;
        }

        // huge hack lo walao!
        // Spend moneys
        if (currency == CURRENCY_TYPE.COINS)
            Delegator.I.SetCoins(-cost);
        else if (currency == CURRENCY_TYPE.GEARS)
            Delegator.I.SetCurrency(-cost);

        return true;
    }

}
