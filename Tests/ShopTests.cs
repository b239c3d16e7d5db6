using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ShopTests
{
	[Fact]
	public void FuelBoughtWithCoinsMovesCoinsToFuelAndShowsTheCoins()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		PlayerData p = DataMaster.I.CurrentPlayer;
		ShopItem fuel = ShopManager.I.fuels[0];
		int coins = p.Coins, tank = p.Fuel;

		UIShop shop = OpenShop(UIShop.FuelTab);
		Item(shop, UIShop.FuelTab, 0).onClick.Invoke();
		shop.GetComponentInChildren<ShopConfirmationDialog>().AcceptBuy();

		Assert.Equal(coins - (int)fuel.price, p.Coins);
		Assert.Equal(tank + fuel.value, p.Fuel);
		Assert.Equal(p.Coins.ToString(), GameUIInformationDisplay.I.CoinsText.text);
	}

	[Fact]
	public void ShopRefusesFuelWithTooFewCoins()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		PlayerData p = DataMaster.I.CurrentPlayer;
		Delegator.I.SetCoins((int)ShopManager.I.fuels[0].price - 1 - p.Coins);
		int coins = p.Coins, tank = p.Fuel;

		UIShop shop = OpenShop(UIShop.FuelTab);
		Item(shop, UIShop.FuelTab, 0).onClick.Invoke();

		Assert.Null(shop.GetComponentInChildren<ShopConfirmationDialog>());
		Assert.True(shop.Tabs[UIShop.CoinTab].Root.activeSelf);
		Assert.False(ShopManager.I.TryBuyFuel(0));
		Assert.Equal(coins, p.Coins);
		Assert.Equal(tank, p.Fuel);
	}

	// On this platform IAPManager.ProcessPurchase rewards only inside receipt validation, which it runs for
	// Google Play and iPhone alone (and which refuses without keys), so even a paid pack gives nothing.
	[Fact]
	public void CoinPackFromTheStoreGivesNoCoinsUnpaidOrPaidOnThisPlatform()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		int coins = DataMaster.I.CurrentPlayer.Coins;
		Button pack = Item(OpenShop(UIShop.CoinTab), UIShop.CoinTab, 0);

		pack.onClick.Invoke();
		Assert.Equal(coins, DataMaster.I.CurrentPlayer.Coins);
		Assert.False(ShopManager.I.IsShopping);

		UnityPurchasing.PurchasesPay = true;
		try
		{
			pack.onClick.Invoke();
		}
		finally
		{
			UnityPurchasing.PurchasesPay = false;
		}
		Assert.Equal(coins, DataMaster.I.CurrentPlayer.Coins);
		Assert.False(ShopManager.I.IsShopping);
	}

	[Fact]
	public void FuelRefillsByTheClockUpToTheTankFasterWithTheUpgrade()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		DataMaster.I.CurrentPlayer.FillrateFuel.UpgradeStep = 0;
		int every = DataMaster.I.CurrentPlayer.FillrateFuel;
		int back = 2 * every + every / 2;
		Delegator.I.SetFuel(-DataMaster.I.CurrentPlayer.Fuel);
		Assert.Equal(2, RelaunchWithGasTickBack(back));

		PlayerData.PlayerFuelFillRate rate = DataMaster.I.CurrentPlayer.FillrateFuel;
		rate.UpgradeStep = rate.MaxUpgrades();
		int faster = rate;
		Assert.True(faster < every);
		Assert.Equal(2 + back / faster, RelaunchWithGasTickBack(back));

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
		Func<bool> watchAd = () =>
		{
			DataMaster.I.adWatched = false;
			ShopManager.I.OpenFuelShop(1, 3);
			outOfFuel.ButtonAddFuelWithAds.GetComponent<Button>().onClick.Invoke();
			Assert.Equal(DataMaster.I.adWatched, !panel.activeSelf);
			return DataMaster.I.adWatched;
		};

		for (int i = 0; i < DataMaster.I.MaxAddCount; i++)
			Assert.True(watchAd());
		Assert.False(watchAd());

		var ticks = DataMaster.I.CurrentPlayer.adGroupData.Find(g => g.groupId == outOfFuel.AdGroupID).adTicks;
		ticks[0] -= TimeSpan.FromMinutes(DataMaster.I.AdWatchCooldown).Ticks;
		Assert.True(watchAd());
		ShowAd.NetworkFillsAd = false;
	}

	/// <summary>Taps the map's shop button and then the tab's button.</summary>
	static UIShop OpenShop(int tab)
	{
		GameHost.ShopOpenButton.onClick.Invoke();
		Assert.True(GameHost.RunUntil(ShopManager.I.IsShopPanelOpen, 100));
		UIShop shop = ShopManager.I.GetComponentInChildren<UIShop>();
		shop.GoToTab(tab);
		return shop;
	}

	static Button Item(UIShop shop, int tab, int i)
	{
		return shop.Tabs[tab].Grid.GetComponentsInChildren<ShopButton>()[i].GetComponent<Button>();
	}

	/// <summary>Saves the player as if its fuel clock had last ticked seconds ago, launches again and runs a few
	/// frames of the time keeper; the fuel then.</summary>
	static int RelaunchWithGasTickBack(int seconds)
	{
		DataMaster.I.CurrentPlayer.LastGasTick = DataMaster.UtcNow.AddSeconds(-seconds).Ticks;
		DataMaster.I.CurrentPlayer.Save(false);
		Launch.ToMainMenu();
		Launch.Frames(5);
		return DataMaster.I.CurrentPlayer.Fuel;
	}
}
