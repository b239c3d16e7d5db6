/*
 * Shows or hides a garage buy button for the selected upgradable object and fills in its price and
 * currency icon. Setup shows the button when a normal buy is allowed, or for a stackable object
 * while its amount is below its maximum; otherwise it hides the button and stops. The price comes
 * from the initial price until the object is flagged BOUGHT, and after that from the stack's unit
 * price. A click opens the buy popup and reruns Setup. An UpgradeBought event for this object's ID
 * hides the button and sends the selection again.
 */
using UnityEngine;

public class GarageEventBuy : GarageEventButton {

    IStack iStack;

    protected override void Setup() {
        // iStack stays null when the object does not implement IStack, and the later branches test
        // that.
        iStack = myObj as IStack;
        if (myObj.IsBuyValid()) gameObject.SetActive(true);
        else if (iStack != null) gameObject.SetActive(iStack.GetAmount() < iStack.GetMaxAmount());
        else {
            gameObject.SetActive(false);
            return;
        }

        // A stackable object already flagged BOUGHT skips this branch and takes its price from the
        // stack branch below.
        if (myObj.IsBuyValid() && !myObj.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT)) {
            cost = myObj.GetInitialPrice();
            this.currency = myObj.GetInitialCurrencyType();
						if (CostText) CostText.text = cost.ToString();
						if (Gears) Gears.SetActive(myObj.GetInitialCurrencyType() == CURRENCY_TYPE.GEARS);
						if (Coins) Coins.SetActive(myObj.GetInitialCurrencyType() == CURRENCY_TYPE.COINS);
				} else if (iStack != null) {
            cost = iStack.GetUnitPrice();
            this.currency = iStack.GetStackCurrencyType();
            if (Gears) Gears.SetActive(iStack.GetStackCurrencyType() == CURRENCY_TYPE.GEARS);
            if (Coins) Coins.SetActive(iStack.GetStackCurrencyType() == CURRENCY_TYPE.COINS);
            if (CostText) CostText.text = iStack.GetUnitPrice().ToString();
        }
        InitCurrency();
    }

    protected override void Init() {
        // This subscription is removed again in OnDestroy.
        Delegator.I.UpgradeBought += onBoughtDone;
    } 
    protected override void OnDestroy() {
        base.OnDestroy();
        Delegator.I.UpgradeBought -= onBoughtDone;
    }

    void onBoughtDone(string id) {
        if(myObj == null)
            return;
        // After hiding, the same ID is sent again through ObjectSelected, so its listeners get
        // another selection event for the object that was just bought.
        if (myObj.GetObjectID() == id) {
            gameObject.SetActive(false);
            Delegator.I.ObjectSelected(id);
        }
    }

    /// <summary>
    /// Stackable objects count as clickable even when IsBuyValid is false.
    /// </summary>
    protected override bool ButtonConditions() {
        return myObj != null && (myObj.IsBuyValid() || (myObj is IStack));
    }
    protected override void OnClicked() {
        if (myObj == null) return;
        if (myObj.IsBuyValid()) {
                myObj.GiveBuyPopup();
        } else if (iStack != null) {
                myObj.GiveBuyPopup();
        }
        // Setup runs again right after the popup is requested, so visibility and price follow the
        // object's state at that moment.
        Setup();
        AmountTextUpdate();
    }

    protected void AmountTextUpdate() {
        if (myObj is IStack) {
            var tmp = myObj as IStack;
            // At the stack's maximum, the cost text is replaced by the translated MaxAmount label.
            if (tmp.GetAmount() >= tmp.GetMaxAmount()) {
                CostText.text = Translation.Translate(MaxAmount);
            } else {
                Debug.Log("Bought thinger");
            }
        }
    }
}
