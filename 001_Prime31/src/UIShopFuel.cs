using UnityEngine;

/// <summary>
/// The out-of-fuel popup that ShopManager opens when a level or challenge needs more fuel than the player has.
/// Its other parts sell fuel for coins (OutOfFuelShop) and for an ad (GameUIOutOfFuelPanel); this one tells
/// them the fuel needed and leads on to the full shop.
/// </summary>
public class UIShopFuel : MonoBehaviour
{
	private GameUIOutOfFuelPanel outOfFuelPanel;
	private int shopTab;

	/// <summary>
	/// pos is the shop tab that OpenShop goes to; the popup closes once the player has fuelCost fuel.
	/// </summary>
	public void Setup(int pos, int fuelCost)
	{
		shopTab = pos;
		outOfFuelPanel = GetComponent<GameUIOutOfFuelPanel>();
		if (outOfFuelPanel != null)
		{
			outOfFuelPanel.Init(fuelCost);
		}
	}

	void Update()
	{
		// Fuel also comes in over time while the popup is open.
		if (outOfFuelPanel != null)
		{
			outOfFuelPanel.FuelChanged();
		}
	}

	public void OpenShop()
	{
		Delegator.I.OpenShop(shopTab);
	}
}
