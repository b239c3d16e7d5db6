using UnityEngine;

/// <summary>
/// Rush button of the rush popup: follows the selected upgradable, shows its rush cost in coins while it
/// upgrades, and finishes the upgrade on a click, closing the popup once paid.
/// </summary>
public class GarageEventRush : GarageEventButton {

	public RushPopup Popup;

	protected override void Init() {
	}

	protected override void Setup() {
		if (!myObj.IsRushValid())
			return;
		cost = myObj.GetRushCost();
		currency = CURRENCY_TYPE.COINS;
		if (CostText) CostText.text = cost.ToString();
		if (Gears) Gears.SetActive(false);
		if (Coins) Coins.SetActive(true);
		InitCurrency();
	}

	protected override bool ButtonConditions() {
		return myObj != null && myObj.IsRushValid();
	}

	protected override void OnClicked() {
		if (myObj.RushUpgrade())
			Popup.gameObject.SetActive(false);
	}
}
