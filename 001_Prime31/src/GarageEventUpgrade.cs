/*
 * Shows an upgrade button only while the selected object reports a valid upgrade, and fills in the
 * upgrade cost and the gear or coin icon for its currency. A click opens the upgrade popup. When
 * UpgradeStarted names this object's ID, the button hides and the selection is sent again.
 */
using UnityEngine;

public class GarageEventUpgrade : GarageEventButton {

    protected override void Setup() {
        if (!myObj.IsUpgradeValid()) {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        cost = myObj.GetUpgradeCost();
        this.currency = myObj.GetUpgradeCurrencyType();

        if (CostText) CostText.text = myObj.GetUpgradeCost().ToString();
        if (Gears) Gears.SetActive(myObj.GetUpgradeCurrencyType() == CURRENCY_TYPE.GEARS);
				if (Coins) Coins.SetActive(myObj.GetUpgradeCurrencyType() == CURRENCY_TYPE.COINS);
				InitCurrency();
    }

    protected override void Init() {
        // This subscription is removed again in OnDestroy.
        Delegator.I.UpgradeStarted += onStarted;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        Delegator.I.UpgradeStarted -= onStarted;
    }

    void onStarted(string id) {
        if(myObj == null)
            return;
        if (myObj.GetObjectID() == id) {
            gameObject.SetActive(false);
            Delegator.I.ObjectSelected(id);
        }
    }

    protected override bool ButtonConditions() {
        return myObj != null && myObj.IsUpgradeValid();
    }

    protected override void OnClicked() {
        myObj.GiveUpgradePopup();
    }
}
