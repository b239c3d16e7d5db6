/*
 * Runs the same buy, upgrade or rush popup as the car version, but for any general upgradable
 * object reached through interfaces. SetupPopup is installed as OnCustomBuyPopup. It casts the
 * object to PlayerData.Upgradable, initialises its upgrade time, and refuses with a negative sound
 * when the object is at its maximum step. Otherwise it fills the popup from the optional
 * IIconText, ISprite and IIntStepValue interfaces. The button chooses its action from the object's
 * BOUGHT and UPGRADING flags rather than from a stored type. While enabled, the popup listens to
 * UpgradeDone and closes when the finished upgrade has the same ID as the object it is showing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyGenericPopup : PopupCurrencyBase
{
    public Text Title;
    public Text Name;
    [Header("Will be only used if it has performance")]
    public RectTransform PerformanceRoot;
    public Text Performance;
    public Image CustomImage;

    [Header("Currency spriterino")]
    public GameObject CoinObject;
    public GameObject GearObject;

    [Header("Le-Button")]
    public Button BuyButton;

    public TimedProgressBar TimeBar;

    [Header("How long the upgrade will take")]
    public GameObject StaticRemainingRoot;
    public Text StaticTimeRemaining;

    PlayerData.Upgradable Obj;

    public RushCostChecker checker;

    private void Start()
    {
        Delegator.I.OnCustomBuyPopup = SetupPopup;
        BuyButton.onClick.AddListener(OnClickButterino);
        gameObject.SetActive(false);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // This subscription is paired with the one removed in OnDisable, so each enable adds
        // exactly one Refresh handler.
        Delegator.I.UpgradeDone += Refresh;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Clearing Obj makes Refresh ignore any later UpgradeDone events while the popup is
        // hidden.
        this.Obj = null;
        Delegator.I.UpgradeDone -= Refresh;
    }

    private void Refresh(string id)
    {
        // check if the ID of the general upgrade matches the one we are refreshing
        if (this.Obj != null && this.Obj.GetObjectID() == id)
            gameObject.SetActive(false);
    }

    public void SetupPopup(IGeneralUpgrade igu)
    {
        if (igu == null)
        {
            return;
        }
        // This is a hard cast, so an igu that is not a PlayerData.Upgradable throws here. Further
        // down, igu is also cast to IRushable and ITimedUpgrade.
        Obj = (PlayerData.Upgradable)igu;
        // The value returned by Initialize is stored back as the object's UpgradeTime, which the
        // upgrade branch reads later.
        Obj.UpgradeTime = Obj.Initialize();

        // skip popu if we are already upgraded
        if (Obj.MaxUpgrades() <= Obj.UpgradeStep)
        {
            DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundUINegative);
            gameObject.SetActive(false);
            return;
        }

        PopupSound();

        IIconText iT = igu as IIconText;
        ISprite iS = igu as ISprite;

        // Setup cost and shiz
        cost = Obj.GetPrice();
        currency = Obj.GetCurrencyType();
        CoinObject.SetActive(currency == CURRENCY_TYPE.COINS);
        GearObject.SetActive(currency == CURRENCY_TYPE.GEARS);
        // Getting custom image if available and show.
        if (CustomImage && iS != null)
        {
            CustomImage.gameObject.SetActive(true);
            CustomImage.sprite = iS.GetUnlockedSprite();
        }
        else if (CustomImage)
            CustomImage.gameObject.SetActive(false);

        // enable
        gameObject.SetActive(true);
        checker.Setup((IRushable)igu);
        TimeBar.SetupBar((ITimedUpgrade)igu, null);

        if (Name)
            Name.text = Translation.Translate(igu.GetName());

        // Only the first valid case is applied, tested in the order upgrade, buy, rush. If none is
        // valid, the title and time texts keep whatever the previous showing left there.
        if (Obj.IsUpgradeValid())
        {
            Title.text = Translation.Translate(igu.GetPopupUpgradeTitle());
            if (Performance && igu is IIntStepValue)
                Performance.text = (igu as IIntStepValue).GetStepFormatting(Obj.UpgradeStep);

            // Upgrade time
            StaticRemainingRoot.SetActive(true);
            UpgradeTime uT = Obj.UpgradeTime.UpgradeTime;
            StaticTimeRemaining.text = DataMaster.I.TimeSpanToText(new TimeSpan(uT.Days, uT.Hours, uT.Minutes, uT.Seconds), true);
        }
        else if (Obj.IsBuyValid())
        {
            Title.text = Translation.Translate(igu.GetPopupBuyTitle());
            if (Performance && iT != null)
            {
                Performance.gameObject.SetActive(true);
                Performance.text = iT.GetIconText().ToString();
            }
            else if(Performance)
                Performance.gameObject.SetActive(false);

            StaticRemainingRoot.SetActive(false);
        }
        else if (Obj.IsRushValid())
        {
            Title.text = Translation.Translate(igu.GetPopupRushTitle());
            // the cost is handled by the cost checker
            StaticRemainingRoot.SetActive(false);
        }
        // Unlike in the car popup, the Cost text is optional here.
        if(Cost)
            Cost.text = cost.ToString();

        // set the current one as last
        base.transform.SetAsLastSibling();
        InitCurrency();
    }

    private void OnClickButterino()
    {
        // If the object is bought and not upgrading, the button starts an upgrade. If it is not
        // bought, the button buys it. If it is bought and upgrading, the button rushes it. Each
        // branch closes the popup only when its call returns true.
        if (Obj.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT) &&
            !Obj.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING))
        {
            if (Obj.StartUpgrade( TutorialManager.I.CanGarageForceUpgrade(BuyButton.gameObject) ))
                gameObject.SetActive(false);
        }
        else if (!Obj.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT))
        {
            if (Obj.BuyUpgradable())
                gameObject.SetActive(false);
        }
        else
        {
            if (Obj.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING))
            {
                if (Obj.RushUpgrade())
                    gameObject.SetActive(false);
            }
        }
    }
}
