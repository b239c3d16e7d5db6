/*
 * Gives priced popups a shared cost and currency, set by subclasses, and tints the Cost text when
 * the player's balance is below the cost. InitCurrency checks once against the current balance
 * after setup. While the popup is enabled, the static ShowCoinsText and ShowCurrencyText events
 * re-check whenever a balance changes. Garage.I's out-of-money colour is used whenever a Garage
 * exists; otherwise the OutOfMoneyColor field is used.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class PopupCurrencyBase : PopupBaseUI
{
    [Header("Text references")]
    public Text Cost;
    protected Color costOrigColor;

    protected int cost;
    protected CURRENCY_TYPE currency;

    public Color OutOfMoneyColor = Color.red;

    protected virtual void Awake()
    {
        // The authored colour is captured in Awake, before any tinting, so restoring it returns to
        // the original colour. Without a Cost text it stays the default Color.
        if (Cost)
            costOrigColor = Cost.color;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // These are static events, so subscribing here and unsubscribing in OnDisable keeps
        // disabled popups from reacting. A subclass overriding OnDisable must call this base
        // version, as BuyGenericPopup does.
        Delegator.ShowCoinsText += onCoinsChanged;
        Delegator.ShowCurrencyText += onGearsChanged;
    }

    protected virtual void OnDisable()
    {
        Delegator.ShowCoinsText -= onCoinsChanged;
        Delegator.ShowCurrencyText -= onGearsChanged;
    }

    protected void onCoinsChanged(int value)
    {
        if (currency == CURRENCY_TYPE.COINS)
        {
            // For example, with a cost of 500, a balance of 499 turns the text to the out-of-money
            // colour, and 500 restores the original.
            if (value < cost)
            {
                Cost.color = Garage.I != null ? Garage.I.OutOfMoneyColor : OutOfMoneyColor;
            }
            else
            {
                Cost.color = costOrigColor;
            }
        }
    }

    protected void onGearsChanged(int value)
    {
        if (currency == CURRENCY_TYPE.GEARS)
        {
            if (value < cost)
            {
                Cost.color = Garage.I != null ? Garage.I.OutOfMoneyColor : OutOfMoneyColor;
            }
            else
            {
                Cost.color = costOrigColor;
            }
        }
    }

    /// <summary>
    /// This check must run after cost and currency are set for the popup being shown, because it
    /// reads both.
    /// </summary>
    protected void InitCurrency()
    {
        if (currency == CURRENCY_TYPE.COINS)
        {
            if (Delegator.I.GetCoins() < cost)
            {
                if (Garage.I != null)
                    Cost.color = Garage.I.OutOfMoneyColor;
                else
                    Cost.color = OutOfMoneyColor;
            }
            else
            {
                Cost.color = costOrigColor;
            }
        }
        else if (currency == CURRENCY_TYPE.GEARS)
        {
            if (Delegator.I.GetCurrency() < cost)
            {
                if (Garage.I != null)
                    Cost.color = Garage.I.OutOfMoneyColor;
                else
                    Cost.color = OutOfMoneyColor;
            }
            else
            {
                Cost.color = costOrigColor;
            }
        }
    }
}
