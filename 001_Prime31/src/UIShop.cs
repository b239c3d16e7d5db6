using UnityEngine;
using DarkTonic.MasterAudio;

/// <summary>
/// The shop panel that ShopManager opens: a tab of buttons for each item list (coins for real money; fuel,
/// gears and tricks for coins, each confirmed first) and the running special offer. Hiding the panel tells
/// ShopManager that the shop has closed.
/// </summary>
public class UIShop : MonoBehaviour
{
	/// <summary>
	/// One tab: its root shows while the tab is open; its buttons are made into the grid.
	/// </summary>
	[System.Serializable]
	public class Tab
	{
		public GameObject Root;
		public ShopGridHelper Grid;
		public string HeaderID;
		/// <summary>
		/// The item type in the confirmation text, e.g. ID_TYPE_NAME_FUEL.
		/// </summary>
		public string TypeNameID;
	}

	public const int CoinTab = 0;
	public const int FuelTab = 1;
	public const int GearTab = 2;
	public const int TrickTab = 3;

	/// <summary>
	/// In the order of the tab numbers.
	/// </summary>
	public Tab[] Tabs;
	public GameObject ShopButtonPrefab;
	public GameObject ConfirmationDialogPrefab;
	public Transform SpecialOfferPlace;
	public Color AmountTextColor = Color.white;
	public Sprite PurchasedItemIcon;

	[SoundGroup]
	public string ButtonClickSound = "select_01";

	[SoundGroup]
	public string NegativeSound = "select_negative_01";

	/// <summary>
	/// The trick that each trick item gives (ShopManager.ShowTrick), which it adds only to a trick the player owns.
	/// </summary>
	static readonly string[] trickIDs = { "TRICK_POTATO", "TRICK_HEATING", "TRICK_PIANO" };

	private bool built;
	private GameObject specialOffer;
	private GameObject clickedButton;

	public void GoToTab(int tab)
	{
		if (!built)
		{
			build();
		}
		for (int i = 0; i < Tabs.Length; i++)
		{
			if (Tabs[i].Root != null)
			{
				Tabs[i].Root.SetActive(i == tab);
			}
		}
		showSpecialOffer();
	}

	public void PlayNegative()
	{
		MasterAudio.PlaySound(NegativeSound);
	}

	public void RemoveSpecial()
	{
		if (specialOffer != null)
		{
			Destroy(specialOffer);
			specialOffer = null;
		}
	}

	void OnDisable()
	{
		if (ShopManager.I != null)
		{
			ShopManager.I.ShopClosed();
		}
	}

	private void build()
	{
		built = true;
		ShopManager s = ShopManager.I;
		makeButtons(CoinTab, s.coins, (i, o) => s.TryToBuyCoins(i, o));
		makeButtons(FuelTab, s.fuels, (i, o) => askConfirmation(FuelTab, s.fuels[i], i, o, buyFuel));
		makeButtons(GearTab, s.gears, (i, o) => askConfirmation(GearTab, s.gears[i], i, o, buyGears));
		makeButtons(TrickTab, s.tricks, (i, o) => askConfirmation(TrickTab, s.tricks[i], i, o, buyTricks));
	}

	/// <summary>
	/// A trick the player doesn't own can't be given, so it isn't sold.
	/// </summary>
	private bool ownsTrick(int i)
	{
		return i < trickIDs.Length && DataMaster.I.GetOwnedTrickData(trickIDs[i]) != null;
	}

	/// <summary>
	/// Coin packs are sold for real money, so their buttons show no coin icon.
	/// </summary>
	private void makeButtons(int tab, ShopItem[] items, System.Action<int, GameObject> onClick)
	{
		if (items == null || tab >= Tabs.Length || Tabs[tab].Grid == null || ShopButtonPrefab == null)
		{
			return;
		}
		ShopGridHelper grid = Tabs[tab].Grid;
		if (grid.HeaderText != null)
		{
			grid.HeaderText.text = Translation.Translate(Tabs[tab].HeaderID);
		}
		for (int i = 0; i < items.Length; i++)
		{
			GameObject button = Instantiate(ShopButtonPrefab, grid.transform, false);
			button.GetComponent<ShopButton>().Setup(i, items[i], AmountTextColor, PurchasedItemIcon, onClick, tab != CoinTab);
		}
	}

	/// <summary>
	/// Too few coins leads to the coin tab instead; a trick not owned is refused.
	/// </summary>
	private void askConfirmation(int tab, ShopItem item, int i, GameObject o, System.Action<int> buy)
	{
		clickedButton = o;
		if (tab == TrickTab && !ownsTrick(i))
		{
			PlayNegative();
			return;
		}
		if (item.price > Delegator.I.GetCoins())
		{
			PlayNegative();
			GoToTab(CoinTab);
			return;
		}
		MasterAudio.PlaySound(ButtonClickSound);
		if (ConfirmationDialogPrefab == null)
		{
			buy(i);
			return;
		}
		GameObject dialog = Instantiate(ConfirmationDialogPrefab, transform, false);
		dialog.GetComponent<ShopConfirmationDialog>().Setup(item, Tabs[tab].TypeNameID, i, buy);
	}

	private void buyFuel(int i)
	{
		if (ShopManager.I.TryBuyFuel(i))
			ShopManager.I.ShowFuel(i, clickedButton);
		else
			PlayNegative();
	}

	private void buyGears(int i)
	{
		if (ShopManager.I.TryBuyGears(i))
			ShopManager.I.ShowGears(i, clickedButton);
		else
			PlayNegative();
	}

	private void buyTricks(int i)
	{
		if (ShopManager.I.TryBuyTricks(i))
			ShopManager.I.ShowTrick(i, clickedButton);
		else
			PlayNegative();
	}

	private void showSpecialOffer()
	{
		SpecialOffer offer = ShopManager.I.GetSpecialOffer();
		if (specialOffer != null || offer == null || offer.SpecialOfferAreaPrefab == null || SpecialOfferPlace == null)
		{
			return;
		}
		specialOffer = Instantiate(offer.SpecialOfferAreaPrefab, SpecialOfferPlace, false);
		ShopSpecialOfferDisplay display = specialOffer.GetComponent<ShopSpecialOfferDisplay>();
		if (display != null)
		{
			display.Setup(offer);
		}
	}
}
