/*
 * Shows a popup for buying one more unit of a trick with coins. Setup is installed as
 * OnTrickPopup. It shows the popup, then loads the trick's static data, owned data and cost by ID,
 * fills the optional images and texts, and tints the cost through InitCurrency. BuyTrick uses the
 * owned data that Setup stored. It spends coins, raises the owned amount by one, raises
 * BoughtEvent, sends analytics and updates the texts. Otherwise it plays the negative sound and
 * shows the not-enough-coins popup.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class TrickPopupUI : PopupCurrencyBase
{
    [SoundGroup]
    public string popupSound;

    PlayerData.OwnedTrick trickD;
    
    public Text TrickName;
    public Text CostText;
    public Text AmntText;

    public Image DescriptiveImage;
    public Image IconImage;

    public Text Description;

    private void Start()
    {
        Delegator.I.OnTrickPopup = Setup;
        gameObject.SetActive(false);
    }

    public void Setup(string id)
    {
        MasterAudio.PlaySound(popupSound);

        gameObject.SetActive(true);
        base.transform.SetAsLastSibling();

        CheapTrick ct = DataMaster.I.GetCheapTrickData(id);
        trickD = DataMaster.I.GetOwnedTrickData(id);
        cost = DataMaster.I.CheapTrickCost(id);
        // The currency is fixed to coins, so the base class tints the price from the coin balance
        // only.
        currency = CURRENCY_TYPE.COINS;

        // visuals
        TrickVisual tv = Delegator.I.TryGetTrickVisuals().FindVisual(id);
        if (tv != null)
        {
            if (DescriptiveImage && tv.Descriptive)
            {
                DescriptiveImage.sprite = tv.Descriptive;
            }
            if (IconImage && tv.GarageThumb)
            {
                IconImage.sprite = tv.Thumbnail;
            }
        }

        if (TrickName)
        {
            TrickName.text = Translation.I.GetTranslation(ct.TrickName);
        }

        if (Description)
        {
            Description.text = Translation.Translate(ct.TrickDescription);
        }


        if (CostText)
        {
            // For example, with Amount 3 and MaxAmount 3, the translated "ID_MAX" text is shown
            // instead of the price.
            if (trickD.Amount >= ct.MaxAmount)
            {
                CostText.text = Translation.I.GetTranslation("ID_MAX");
            }
            else
            {
                CostText.text = cost.ToString();
            }
        }

        if (AmntText)
        {
            // A trick the player does not own yet shows "+" instead of 0.
            if (trickD.Amount == 0)
            {
                AmntText.text = "+";
            }
            else
            {
                AmntText.text = trickD.Amount.ToString();
            }
        }

        InitCurrency();
    }

    public void BuyTrick()
    {
        // The maximum is read again by ID at purchase time instead of reusing the static data
        // loaded in Setup.
        int getMaxAmount = DataMaster.I.GetTrickMaxAmount(trickD.ObjectID);
        //if the player has money and the upgrade isnt maxed out already
        if (Delegator.I.HasCoins(cost) && trickD.Amount < getMaxAmount)
        {
            // Passing the negative cost to SetCoins deducts it, the same convention the car popup
            // uses.
            Delegator.I.SetCoins(cost * -1);
            DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundBuy);

            // Update the skill level
            trickD.ChangeValue(trickD.Amount = trickD.Amount + 1);

            // firing the event
            Delegator.I.BoughtEvent(trickD.ObjectID); //firing the event

            // Update the image
            if (AmntText)
            {
                AmntText.text = trickD.Amount.ToString();
            }

            // update the cost - check max level
            if (CostText && trickD.Amount >= getMaxAmount)
            {
                CostText.text = Translation.I.GetTranslation("ID_MAX");
            }

            // Send analytics
            AnalyticsHandler.I.BuyTrick(trickD.ObjectID, cost);
        }
        else
        {
            // Either a lack of coins or an already maxed-out trick leads here, and both show the
            // same not-enough-coins popup.
            DarkTonic.MasterAudio.MasterAudio.PlaySound(DataMaster.I.SoundUINegative);
            Delegator.I.TryGivePopup("POPUP_INFO_MIN_COIN", "ID_NOT_ENOUGH_COINS", null);
        }
    }
}
