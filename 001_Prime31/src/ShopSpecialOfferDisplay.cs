using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Helper class to handle and display 'special offers' - single offers that last for a specific time
/// </summary>
public class ShopSpecialOfferDisplay : MonoBehaviour
{
    /// <summary>
    /// Field where we'd like to have the name of this offer. If left empty, no indication.
    /// </summary>
    public Text NameText;

    /// <summary>
    /// Something special you want to display? Stuff in this field will be displayed above the main widget.
    /// </summary>
    public Text AdditionalText;

    /// <summary>
    /// Where the price (in IAP currency) of this offer will be displayed. If left empty, no indication.
    /// </summary>
    public Text PriceText;

    /// <summary>
    /// The grid to instantiate offer display elements to. If left empty, no elements will display.
    /// </summary>
    public LayoutGroup WidgetGrid;

    /// <summary>
    /// The prefab with which we will display a single offer widget. If left empty, no elements will display.
    /// </summary>
    public ShopSpecialOfferWidget SpecialOfferwidgetPrefab;

    /// <summary>
    /// The 'buy this thing for cash money!' button for this offer.
    /// </summary>
    public Button ButtonComponent;

    /// <summary>
    /// Where to display how much time is left on this offer.
    /// </summary>
    public Text TimeLeftText;

    private SpecialOffer myOffer;
    private bool canBeClicked = true;

    /// <summary>
    /// The entry point for this class - call this to let this know there's an offer to display. 
    /// </summary>
    /// <param name="offer"></param>
    public void Setup(SpecialOffer offer)
    {
        myOffer = offer;
        // Static event; the matching unsubscribe is in OnDestroy. Calling Setup twice would
        // subscribe twice and start a second timer.
        ShopManager.OnIAPAvailabilityChange += setAvailability;
        // The event fires only on change, so the button state is set here once for the current
        // availability.
        setAvailability();
        if (NameText != null)
        {
            NameText.text = Translation.Translate(offer.OfferNameID);
        }
        if (PriceText != null)
        {
            PriceText.text = offer.priceText;
        }
        if (AdditionalText != null)
        {
            AdditionalText.text = Translation.Translate(offer.AdditionalTextID);
        }
        if (WidgetGrid != null && SpecialOfferwidgetPrefab != null)
        {
            for (int i = 0; i < offer.Items.Length; i++)
            {
                // Passing false keeps the prefab's local layout under the grid instead of its
                // world position.
                GameObject newObject = Instantiate(SpecialOfferwidgetPrefab.gameObject, WidgetGrid.transform, false);
                ShopSpecialOfferWidget newOffer = newObject.GetComponent<ShopSpecialOfferWidget>();
                // A clone without the widget component stays in the grid unconfigured.
                if (newOffer != null)
                {
                    newOffer.Setup(offer.Items[i]);
                }
            }
        }
        StartCoroutine(myTimer());
    }

    /// <summary>
    /// A function to be called by Unity event system, attached to Button "BUY!" button (or l8r).
    /// </summary>
    public void BuyThisOffer()
    {
        if (myOffer != null && canBeClicked)
        {
            ShopManager.I.TryToBuySpecialOffer(myOffer, ButtonComponent.gameObject);
        }
    }

    // setup the timer for this offer
    private IEnumerator myTimer()
    {
        setTimeString();
        bool isWaiting = true;
        while (isWaiting)
        {
            yield return new WaitForSeconds(1.0f);
            // Counts down one second per wait, using scaled time.
            myOffer.timeLeft -= 1.0f;
            // Once expired, the text stops updating and the panel is kept while a purchase is
            // under way. This is checked again every second until shopping ends.
            if (myOffer.timeLeft < 0.0f)
            {
                if (!ShopManager.I.IsShopping)
                {
                    isWaiting = false;
                }
            }
            else
            {
                setTimeString();
            }
        }
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        ShopManager.OnIAPAvailabilityChange -= setAvailability;
    }

    // set the actual string on same format as premium time in general
    private void setTimeString()
    {
        if (TimeLeftText != null)
        {
            TimeLeftText.text = DataMaster.I.TimeSpanToText(TimeSpan.FromSeconds(myOffer.timeLeft), true);
        }
    }

    // self explanatory
    private void setAvailability()
    {
        // Also blocks BuyThisOffer when it is called by other means than the button.
        canBeClicked = ShopManager.isIAPAvailable;
        if (ButtonComponent != null)
        {
            if (canBeClicked)
            {
                // Enabling waits half a second; disabling below takes effect at once.
                StartCoroutine(waitAndSetButton(ButtonComponent));
            }
            else
            {
                ButtonComponent.interactable = canBeClicked;
            }
        }
    }

    private IEnumerator waitAndSetButton(Button b)
    {
        yield return new WaitForSeconds(0.5f);
        b.interactable = true;
    }
}
