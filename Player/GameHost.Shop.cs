/*
 * Builds the shop's part of the first scene from factories registered under resource paths, which
 * are then loaded by those paths. The button and confirmation dialog factories come first because
 * the shop panel's factory and the out-of-fuel popup load them by path. Once the factories exist,
 * the scene's ShopManager gets the panel prefab, each special offer gets its area prefab, and the
 * out-of-fuel popup is built in the UI. The map screen then gets an open-shop button, and the
 * information display gets its balance texts and fly-to icons.
 */
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

// The shop's part of the first scene: the shop panel and its prefabs, the out-of-fuel popup, the map's shop button,
// and the balances shown over the map. The particles that bought fuel, gears and coins fly with (and that give them,
// *_MISSION_REWARD) are the rewards' (GameHost.Rewards.cs).
public static partial class GameHost
{
	/// <summary>The map's shop button (opens the coin tab).</summary>
	public static Button ShopOpenButton;

	static partial void AddShopParts(GameObject ui)
	{
		Resources.Register("Shop/ShopButton", () =>
		{
			var go = new GameObject("ShopButton");
			go.AddComponent<Button>();
			var b = go.AddComponent<ShopButton>();
			b.NameText = ShopUIText("NameText", go);
			b.PriceText = ShopUIText("PriceText", go);
			b.ValueText = ShopUIText("ValueText", go);
			b.CurrencyIcon = Make("CurrencyIcon", go.transform);
			return go;
		});
		Resources.Register("Shop/ShopConfirmationDialog", () =>
		{
			var d = new GameObject("ShopConfirmationDialog").AddComponent<ShopConfirmationDialog>();
			d.GetText = ShopUIText("GetText", d.gameObject);
			d.RewardText = ShopUIText("RewardText", d.gameObject);
			d.PriceText = ShopUIText("PriceText", d.gameObject);
			// The button is made with no callback and gets a persistent listener instead, so the
			// accept call is kept as serialized event data.
			UnityEventTools.AddVoidPersistentListener(MakeButton("AcceptButton", d.gameObject.transform, null).onClick, d.AcceptBuy);
			return d.gameObject;
		});
		Resources.Register("Shop/SpecialOfferArea", () =>
		{
			var d = new GameObject("SpecialOfferArea").AddComponent<ShopSpecialOfferDisplay>();
			d.NameText = ShopUIText("NameText", d.gameObject);
			d.PriceText = ShopUIText("PriceText", d.gameObject);
			d.TimeLeftText = ShopUIText("TimeLeftText", d.gameObject);
			d.ButtonComponent = Make("BuyButton", d.transform).AddComponent<Button>();
			return d.gameObject;
		});
		Resources.Register("Shop/ShopPanel", () =>
		{
			var shop = new GameObject("ShopPanel").AddComponent<UIShop>();
			// The order of these kinds sets each tab's index, which the tab buttons below pass to
			// GoToTab.
			string[] kinds = { "COINS", "FUEL", "GEARS", "TRICKS" };
			shop.Tabs = new UIShop.Tab[kinds.Length];
			for (int i = 0; i < kinds.Length; i++)
			{
				var root = Make(kinds[i] + "Tab", shop.transform);
				var grid = Make("Grid", root.transform).AddComponent<ShopGridHelper>();
				grid.HeaderText = ShopUIText("HeaderText", grid.gameObject);
				// The text ids are built from the kind, so the COINS tab reads ID_SHOP_COINS and
				// ID_TYPE_NAME_COINS.
				shop.Tabs[i] = new UIShop.Tab { Root = root, Grid = grid, HeaderID = "ID_SHOP_" + kinds[i], TypeNameID = "ID_TYPE_NAME_" + kinds[i] };
				// A persistent int listener stores i itself rather than a captured loop variable,
				// so the TRICKS button always calls GoToTab(3).
				UnityEventTools.AddIntPersistentListener(MakeButton(kinds[i] + "TabButton", shop.gameObject.transform, null).onClick, shop.GoToTab, i);
			}
			// The close button deactivates the shop panel's own object rather than destroying it.
			UnityEventTools.AddBoolPersistentListener(MakeButton("CloseButton", shop.gameObject.transform, null).onClick, shop.gameObject.SetActive, false);
			shop.ShopButtonPrefab = Resources.Load<GameObject>("Shop/ShopButton");
			shop.ConfirmationDialogPrefab = Resources.Load<GameObject>("Shop/ShopConfirmationDialog");
			shop.SpecialOfferPlace = Make("SpecialOfferPlace", shop.transform).transform;
			return shop.gameObject;
		});

		// The scene's Awakes (which set the X.I singletons) run once it is built.
		var shopManager = UnityEngine.Object.FindObjectOfType<ShopManager>();
		shopManager.ShopPanelPrefab = Resources.Load<GameObject>("Shop/ShopPanel");
		foreach (SpecialOffer offer in shopManager.SpecialOffers)
			offer.SpecialOfferAreaPrefab = Resources.Load<GameObject>("Shop/SpecialOfferArea");
		shopManager.FuelShopPanel = ShopFuelPanel(ui);

		// Passing true includes inactive children, so GameUI is found even when its object is
		// hidden.
		var gameUI = ui.GetComponentInChildren<GameUI>(true);
		var open = Make("ShopButton", gameUI.MapScreenPanel.transform);
		ShopOpenButton = open.AddComponent<Button>();
		// The map button passes UIShop.CoinTab, so it opens the shop on the coin tab.
		UnityEventTools.AddIntPersistentListener(ShopOpenButton.onClick, gameUI.OpenShop, UIShop.CoinTab);
		open.AddComponent<ShopMapButton>().ExclamationMark = Make("ExclamationMark", open.transform);

		var info = ui.GetComponentInChildren<GameUIInformationDisplay>();
		info.CoinsText = ShopUIText("CoinsText", info.gameObject);
		info.GearsText = ShopUIText("GearsText", info.gameObject);
		info.FuelText = ShopUIText("FuelText", info.gameObject);
		// These icons are made fresh here and replace any targets the display already had.
		info.coinTarget = Make("CoinIcon", info.transform);
		info.gearTarget = Make("GearIcon", info.transform);
		info.fuelTarget = Make("FuelIcon", info.transform);
	}

	/// <summary>The out-of-fuel popup: fuel for coins (OutOfFuelShop), a full tank or a race for an ad
	/// (GameUIOutOfFuelPanel), and the way on to the shop (UIShopFuel).</summary>
	static GameObject ShopFuelPanel(GameObject ui)
	{
		var panel = Panel("FuelShopPanel", ui);
		var slots = Make("FuelButtonTargets", panel.transform);
		// Five empty slots are made for the fuel buttons, which OutOfFuelShop receives through
		// fuelButtonTargets.
		for (int i = 0; i < 5; i++)
			Make("Slot" + i, slots.transform);
		var shop = panel.AddComponent<OutOfFuelShop>();
		shop.shopButtonPrefab = Resources.Load<GameObject>("Shop/ShopButton");
		shop.shopDialogPrefab = Resources.Load<GameObject>("Shop/ShopConfirmationDialog");
		shop.fuelButtonTargets = slots;
		shop.amountTextColor = Color.white;
		var popup = panel.AddComponent<UIShopFuel>();
		var outOfFuel = panel.AddComponent<GameUIOutOfFuelPanel>();
		outOfFuel.ButtonAddFuelWithAds = MakeButton("WatchAdButton", panel.transform, null).gameObject;
		UnityEventTools.AddVoidPersistentListener(outOfFuel.ButtonAddFuelWithAds.GetComponent<Button>().onClick, outOfFuel.WatchAdForRace);
		outOfFuel.TitleCloseButton = MakeButton("CloseButton", panel.transform, null).gameObject;
		// The title's close button hides the whole popup panel.
		UnityEventTools.AddBoolPersistentListener(outOfFuel.TitleCloseButton.GetComponent<Button>().onClick, panel.SetActive, false);
		UnityEventTools.AddVoidPersistentListener(MakeButton("BuyTankButton", panel.transform, null).onClick, outOfFuel.BuyFullFuelWithGears);
		// The popup's shop button goes through UIShopFuel's OpenShop rather than GameUI's, so it
		// takes no tab argument.
		UnityEventTools.AddVoidPersistentListener(MakeButton("ShopButton", panel.transform, null).onClick, popup.OpenShop);
		return panel;
	}

	/// <summary>
	/// Each shop text is a bare child object with a Text component, named for the field it fills.
	/// </summary>
	static Text ShopUIText(string name, GameObject parent)
	{
		return Make(name, parent.transform).AddComponent<Text>();
	}
}
