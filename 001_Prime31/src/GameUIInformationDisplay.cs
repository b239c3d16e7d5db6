using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coins, gears and fuel shown over the map and garage, and the icons that reward particles
/// fly to. The texts follow Delegator's balance events, so a counter can keep showing an older
/// amount while it counts up to the new one.
/// </summary>
public class GameUIInformationDisplay : MonoBehaviour
{
	public static GameUIInformationDisplay I;

	public Text CoinsText;
	public Text GearsText;
	public Text FuelText;

	[Header("Reward particle targets")]
	public GameObject coinTarget;
	public GameObject gearTarget;
	public GameObject fuelTarget;

	void Awake()
	{
		I = this;
	}

	void OnEnable()
	{
		Delegator.ShowCoinsText += setCoinsText;
		Delegator.ShowCurrencyText += setGearsText;
		UICounterHandler.infoDisplay = this;
		RefreshData();
	}

	void OnDisable()
	{
		Delegator.ShowCoinsText -= setCoinsText;
		Delegator.ShowCurrencyText -= setGearsText;
		if (UICounterHandler.infoDisplay == this)
			UICounterHandler.infoDisplay = null;
	}

	/// <summary>
	/// Shows the current player's balances as they are now.
	/// </summary>
	public void RefreshData()
	{
		if (DataMaster.I == null || DataMaster.I.CurrentPlayer == null)
			return;

		setCoinsText(Delegator.I.GetCoins());
		setGearsText(Delegator.I.GetCurrency());
		setFuelText(Delegator.I.GetFuel());
	}

	public void setFuelText(int fuel)
	{
		if (FuelText)
			FuelText.text = fuel.ToString();
	}

	/// <summary>
	/// Draws the display over the panels opened before it.
	/// </summary>
	public void SetLast()
	{
		transform.SetAsLastSibling();
	}

	void setCoinsText(int coins)
	{
		if (CoinsText)
			CoinsText.text = coins.ToString();
	}

	void setGearsText(int gears)
	{
		if (GearsText)
			GearsText.text = gears.ToString();
	}
}
