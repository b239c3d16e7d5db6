using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the garage's buy and upgrade buttons: follows the selected upgradable, lets the
/// subclass show its price, colours the price when the player cannot pay it, and hands a click to
/// the subclass when its conditions hold.
/// </summary>
public abstract class GarageEventButton : MonoBehaviour {

	public Button Button;
	public Text CostText;
	public GameObject Gears;
	public GameObject Coins;
	[Tooltip("Shown instead of a price once a stack is full.")]
	public string MaxAmount = "ID_MAX";

	protected PlayerData.Upgradable myObj;
	protected int cost;
	protected CURRENCY_TYPE currency;
	Color costOrigColor;

	protected abstract void Init();
	protected abstract void Setup();
	protected abstract bool ButtonConditions();
	protected abstract void OnClicked();

	/// <summary>
	/// Subscribes for the button's whole life, since Setup hides the button while it has nothing
	/// to offer.
	/// </summary>
	void Awake() {
		if (CostText)
			costOrigColor = CostText.color;
		if (!Button)
			Button = GetComponent<Button>();
		if (Button)
			Button.onClick.AddListener(Clicked);
		Delegator.I.OnObjectSelected += onSelected;
		Init();
	}

	protected virtual void OnDestroy() {
		Delegator.I.OnObjectSelected -= onSelected;
	}

	/// <summary>
	/// Looks the id up among the current player's cars, tricks and fuel upgrades; ids that name
	/// none of them (e.g. an empty default selection) keep the current object.
	/// </summary>
	void onSelected(string id) {
		var p = DataMaster.I.CurrentPlayer;
		if (p == null)
			return;
		PlayerData.Upgradable[] generals = { p.MaxFuel, p.FillrateFuel };
		var obj = (PlayerData.Upgradable)p.PlayerCars.Find(o => o.ObjectID == id) ?? p.OwnedTricks.Find(o => o.ObjectID == id)
			?? System.Array.Find(generals, o => o != null && o.ObjectID == id);
		if (obj == null)
			return;
		myObj = obj;
		Setup();
	}

	public void Clicked() {
		if (ButtonConditions())
			OnClicked();
	}

	/// <summary>
	/// Call after cost and currency are set: the price turns the garage's warning colour while the
	/// balance in that currency is below it.
	/// </summary>
	protected void InitCurrency() {
		if (!CostText)
			return;
		int balance = currency == CURRENCY_TYPE.COINS ? Delegator.I.GetCoins() : Delegator.I.GetCurrency();
		CostText.color = balance < cost && Garage.I ? Garage.I.OutOfMoneyColor : costOrigColor;
	}
}
