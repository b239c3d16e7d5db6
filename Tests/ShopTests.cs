/*
 * Drives the shop and the fuel economy the way a player would. Each test starts a fresh save and
 * opens the map, then opens the shop with OpenShop, switches tabs with PressTab, picks grid
 * entries with Item and confirms them with Buy. It then checks coins, fuel, gears and owned tricks
 * against ShopManager's price and value tables. The fuel-clock tests move LastGasTick back and
 * relaunch through RelaunchWithGasTickBack, and the store test flips UnityPurchasing.PurchasesPay
 * around a single tap.
 */
using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	[Fact]
	public void FuelGearsAndOwnedTricksBoughtWithCoinsThroughTheTabs()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		PlayerData p = DataMaster.I.CurrentPlayer;
		ShopManager s = ShopManager.I;
		Delegator.I.SetCoins(100);
		DataMaster.I.AddTrophies(6);
		// The heating trick only becomes owned some frames after the trophies are added, and trick
		// item 1 can only be bought once the player owns it.
		Assert.True(GameHost.RunUntil(() => DataMaster.I.GetOwnedTrickData("TRICK_HEATING") != null, 100));
		int coins = p.Coins, tank = p.Fuel, gears = p.Gears;
		int potatoes = DataMaster.I.GetOwnedTrickData("TRICK_POTATO").Amount, heatings = DataMaster.I.GetOwnedTrickData("TRICK_HEATING").Amount;

		UIShop shop = OpenShop();
		// On every tab, items 0 and 1 are bought. Per the checks below, the trick tab's items 0
		// and 1 are the potato and heating tricks.
		foreach (int tab in new[] { UIShop.FuelTab, UIShop.GearTab, UIShop.TrickTab })
		{
			PressTab(shop, tab);
			Buy(shop, tab, 0);
			Buy(shop, tab, 1);
		}

		Assert.Equal(tank + s.fuels[0].value + s.fuels[1].value, p.Fuel);
		Assert.Equal(gears + s.gears[0].value + s.gears[1].value, p.Gears);
		Assert.Equal((potatoes + s.tricks[0].value, heatings + s.tricks[1].value),
			(DataMaster.I.GetOwnedTrickData("TRICK_POTATO").Amount, DataMaster.I.GetOwnedTrickData("TRICK_HEATING").Amount));
		// The coin cost is the sum of all six prices, truncated to int once.
		Assert.Equal(coins - (int)(s.fuels[0].price + s.fuels[1].price + s.gears[0].price + s.gears[1].price + s.tricks[0].price + s.tricks[1].price), p.Coins);
		Assert.Equal(p.Coins.ToString(), GameUIInformationDisplay.I.CoinsText.text);
		shop.transform.Find("CloseButton").GetComponent<Button>().onClick.Invoke();
		Assert.False(ShopManager.I.IsShopPanelOpen());

		// Shown again, a coin-priced item's price turns red while the coins fall short and back once they suffice.
		shop = OpenShop();
		PressTab(shop, UIShop.FuelTab);
		ShopButton fuel = Item(shop, UIShop.FuelTab, 0).GetComponent<ShopButton>();
		Color paid = fuel.PriceText.color;
		Assert.NotEqual(fuel.OutOfCashColour, paid);
		// SetCoins adds a delta. With a price of 50, the delta 49 - Coins leaves 49 coins, one
		// short. SetCoins(1) then brings exactly 50, which is enough.
		Delegator.I.SetCoins((int)s.fuels[0].price - 1 - p.Coins);
		Assert.Equal(fuel.OutOfCashColour, fuel.PriceText.color);
		Delegator.I.SetCoins(1);
		Assert.Equal(paid, fuel.PriceText.color);
	}

	[Fact]
	public void ShopRefusesWithTooFewCoinsAndSellsNoTrickThePlayerLacks()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		PlayerData p = DataMaster.I.CurrentPlayer;
		// Leaves exactly one coin less than the first fuel item's price.
		Delegator.I.SetCoins((int)ShopManager.I.fuels[0].price - 1 - p.Coins);
		int coins = p.Coins, tank = p.Fuel;

		UIShop shop = OpenShop();
		PressTab(shop, UIShop.FuelTab);
		// Without enough coins, no confirmation dialog appears. The shop switches to the coin tab
		// and takes nothing.
		Item(shop, UIShop.FuelTab, 0).onClick.Invoke();
		Assert.Null(shop.GetComponentInChildren<ShopConfirmationDialog>());
		Assert.True(shop.Tabs[UIShop.CoinTab].Root.activeSelf);
		Assert.Equal((coins, tank), (p.Coins, p.Fuel));

		// The heating trick is not the player's yet: however many coins, it is refused and nothing is taken.
		Delegator.I.SetCoins(100);
		coins = p.Coins;
		PressTab(shop, UIShop.TrickTab);
		// The player has no trophies here, so the heating trick is not owned.
		Item(shop, UIShop.TrickTab, 1).onClick.Invoke();
		Assert.Null(shop.GetComponentInChildren<ShopConfirmationDialog>());
		Assert.Equal(coins, p.Coins);
		Assert.Null(DataMaster.I.GetOwnedTrickData("TRICK_HEATING"));
	}

	// Unpaid, the store reports a failed purchase (the shop's refusal sound). Paid, it hands the purchase to
	// IAPManager.ProcessPurchase, which completes it without that sound but rewards only inside receipt
	// validation, run for Google Play and iPhone alone: on this platform the pack stays not valid and gives nothing.
	[Fact]
	public void CoinPackFromTheStoreIsDeclinedUnpaidAndNotValidatedPaid()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		int coins = DataMaster.I.CurrentPlayer.Coins;
		UIShop shop = OpenShop();
		Button pack = Item(shop, UIShop.CoinTab, 0);

		// Clearing the log means the sound checks see only what this tap asked for.
		MasterAudio.Requests.Clear();
		pack.onClick.Invoke();
		Assert.Contains("PlaySound " + shop.NegativeSound, MasterAudio.Requests);
		Assert.Equal(coins, DataMaster.I.CurrentPlayer.Coins);
		Assert.False(ShopManager.I.IsShopping);

		MasterAudio.Requests.Clear();
		UnityPurchasing.PurchasesPay = true;
		// The finally block puts the store back to unpaid even if the tap throws, because tests
		// share one static world.
		try
		{
			pack.onClick.Invoke();
		}
		finally
		{
			UnityPurchasing.PurchasesPay = false;
		}
		Assert.DoesNotContain("PlaySound " + shop.NegativeSound, MasterAudio.Requests);
		Assert.False(IAPManager.I.IsValid);
		Assert.Equal(coins, DataMaster.I.CurrentPlayer.Coins);
		Assert.False(ShopManager.I.IsShopping);
	}

	[Fact]
	public void FuelRefillsByTheClockUpToTheTankFasterWithTheUpgrade()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		// Step 0 sets the slowest refill. The int conversion gives the seconds per unit of fuel.
		DataMaster.I.CurrentPlayer.FillrateFuel.UpgradeStep = 0;
		int every = DataMaster.I.CurrentPlayer.FillrateFuel;
		// Two and a half intervals. With every = 600, back = 1500, which refills 2 units into the
		// empty tank; the leftover half interval adds nothing.
		int back = 2 * every + every / 2;
		Delegator.I.SetFuel(-DataMaster.I.CurrentPlayer.Fuel);
		Assert.Equal(2, RelaunchWithGasTickBack(back));

		PlayerData.PlayerFuelFillRate rate = DataMaster.I.CurrentPlayer.FillrateFuel;
		rate.UpgradeStep = rate.MaxUpgrades();
		int faster = rate;
		Assert.True(faster < every);
		// The tank is not emptied again, so the 2 units carry over. With faster = 300, 1500 / 300
		// adds 5 more, giving 7.
		Assert.Equal(2 + back / faster, RelaunchWithGasTickBack(back));

		// A whole day's worth of ticks stops at MaxFuel.
		Assert.Equal((int)DataMaster.I.CurrentPlayer.MaxFuel, RelaunchWithGasTickBack(24 * 3600));
	}

	[Fact]
	public void WatchedAdStartsTheRaceWithoutFuelAndAdsOverTheLimitWaitForTheCooldown()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		ShowAd.NetworkFillsAd = true;
		Delegator.I.SetFuel(-DataMaster.I.CurrentPlayer.Fuel);
		GameObject panel = ShopManager.I.FuelShopPanel;
		var outOfFuel = panel.GetComponent<GameUIOutOfFuelPanel>();
		// Each attempt clears adWatched, reopens the fuel shop and taps the ad button. The panel
		// closes exactly when the ad counts.
		Func<bool> watchAd = () =>
		{
			DataMaster.I.adWatched = false;
			ShopManager.I.OpenFuelShop(1, 3);
			outOfFuel.ButtonAddFuelWithAds.GetComponent<Button>().onClick.Invoke();
			Assert.Equal(DataMaster.I.adWatched, !panel.activeSelf);
			return DataMaster.I.adWatched;
		};

		// MaxAddCount ads succeed, and the next one is refused.
		for (int i = 0; i < DataMaster.I.MaxAddCount; i++)
			Assert.True(watchAd());
		Assert.False(watchAd());

		var ticks = DataMaster.I.CurrentPlayer.adGroupData.Find(g => g.groupId == outOfFuel.AdGroupID).adTicks;
		// Moving the first recorded ad time back by the cooldown lets one more ad through.
		ticks[0] -= TimeSpan.FromMinutes(DataMaster.I.AdWatchCooldown).Ticks;
		Assert.True(watchAd());
		ShowAd.NetworkFillsAd = false;
	}

	[Fact]
	public void FullTankButtonOfTheOutOfFuelPopupFillsTheTankToTheTop()
	{
		PreScreenRace pre = RaceJobTests.OpenLevel(1);
		PlayerData p = DataMaster.I.CurrentPlayer;
		// One unit of fuel is too little to start the race.
		Delegator.I.SetFuel(1 - p.Fuel);
		int coins = p.Coins;
		// Too little fuel for the race: the pre-screen's start opens the out-of-fuel popup.
		RaceJobTests.Press(pre, "StartButton");
		GameObject panel = ShopManager.I.FuelShopPanel;
		Assert.True(panel.activeInHierarchy);
		RaceJobTests.Press(panel.GetComponent<GameUIOutOfFuelPanel>(), "BuyTankButton");
		Assert.Equal((int)p.MaxFuel, p.Fuel);
		// Filling the tank costs TankFillCostInCoins, whatever the tank held before.
		Assert.Equal(coins - DataMaster.I.TankFillCostInCoins, p.Coins);
	}

	/// <summary>Taps the map's shop button (the shop opens on its coin tab).</summary>
	static UIShop OpenShop()
	{
		GameHost.ShopOpenButton.onClick.Invoke();
		Assert.True(GameHost.RunUntil(ShopManager.I.IsShopPanelOpen, 100));
		UIShop shop = ShopManager.I.GetComponentInChildren<UIShop>();
		// The shop always opens on the coin tab, so other tabs must be pressed before their items
		// are read.
		Assert.True(shop.Tabs[UIShop.CoinTab].Root.activeSelf);
		return shop;
	}

	static void PressTab(UIShop shop, int tab)
	{
		// The tab's button is the child named after the tab's root plus "Button".
		shop.transform.Find(shop.Tabs[tab].Root.name + "Button").GetComponent<Button>().onClick.Invoke();
		Assert.True(shop.Tabs[tab].Root.activeSelf);
	}

	static Button Item(UIShop shop, int tab, int i)
	{
		// i counts ShopButtons in the grid's hierarchy order.
		return shop.Tabs[tab].Grid.GetComponentsInChildren<ShopButton>()[i].GetComponent<Button>();
	}

	/// <summary>Taps the item and then the confirmation's accept button.</summary>
	static void Buy(UIShop shop, int tab, int i)
	{
		Item(shop, tab, i).onClick.Invoke();
		shop.GetComponentInChildren<ShopConfirmationDialog>().transform.Find("AcceptButton").GetComponent<Button>().onClick.Invoke();
		Launch.Frames(1);
	}

	/// <summary>Saves the player as if its fuel clock had last ticked seconds ago, launches again and runs a few
	/// frames of the time keeper; the fuel then.</summary>
	static int RelaunchWithGasTickBack(int seconds)
	{
		// Ticks are counted back from DataMaster.UtcNow. The save runs before ToMainMenu reloads
		// the player, and the five frames let the elapsed intervals be counted into Fuel.
		DataMaster.I.CurrentPlayer.LastGasTick = DataMaster.UtcNow.AddSeconds(-seconds).Ticks;
		DataMaster.I.CurrentPlayer.Save(false);
		Launch.ToMainMenu();
		Launch.Frames(5);
		return DataMaster.I.CurrentPlayer.Fuel;
	}
}
