using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Parts = GameHost.GarageParts;
using static GarageJobTests;

/// <summary>The garage's jobs, each from the map's garage button through its buttons and popup.</summary>
public class GarageJobTests
{
	/// <summary>Boots to the map with 3 trophies won (the van and the first trick unlock) and opens the garage.</summary>
	internal static PlayerData OpenGarage()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		DataMaster.I.AddTrophies(3);
		Press(Parts.Enter);
		Assert.True(GameHost.RunUntil(() => Garage.I && Game.I.state == GameStates.Garage && !DataMaster.I.IsLoading, 2000));
		Launch.Frames(3);
		return DataMaster.I.CurrentPlayer;
	}

	internal static void Press(Button b)
	{
		Assert.True(b.gameObject.activeInHierarchy, b.name + " is not shown");
		b.onClick.Invoke();
		Launch.Frames(2);
	}

	internal static void Press(string carOrItem) { Press(Garage.I.CarInfo.transform.Find(carOrItem).GetComponent<Button>()); }

	/// <summary>The running upgrade's time passes, as if the player came back later.</summary>
	internal static void TimePasses(PlayerData.Upgradable u)
	{
		u.UpgradeFinishTick = DateTime.UtcNow.Ticks - 1;
		Launch.Frames(2);
	}

	[Fact]
	public void BuyACar()
	{
		var p = OpenGarage();
		Press("CAR_VAN");
		Press(Garage.I.CarInfo.BuyButton);
		Press(Parts.CarPopup.BuyButton);

		var van = p.PlayerCars.Find(c => c.ObjectID == "CAR_VAN");
		Assert.True(van.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT));
		Assert.Equal(1000 - 200, p.Gears);
		Assert.Equal("CAR_VAN", p.SelectedCarID);
		Assert.False(Parts.CarPopup.gameObject.activeSelf);
	}

	[Fact]
	public void UpgradeACarThatCompletesWhenItsTimePasses()
	{
		var p = OpenGarage();
		var mini = p.PlayerCars.Find(c => c.ObjectID == "CAR_MINI");
		Press(Garage.I.CarInfo.UpgradeButton);
		Press(Parts.CarPopup.BuyButton);
		Assert.True(mini.IsUpgrading());
		Assert.Equal(1000 - 350, p.Gears);

		TimePasses(mini);
		Assert.False(mini.IsUpgrading());
		Assert.Equal(1, mini.UpgradeStep);
		Assert.Equal(100 + 20, mini.CarPerformance);
	}

	[Fact]
	public void UpgradeTheFuelTankAndWaitForAFreeMechanicForTheFillRate()
	{
		var p = OpenGarage();
		Press(Parts.TabGenerals);
		Press(Parts.FuelTank);
		Press(Parts.Generals.UpgradeButton);
		Press(Parts.GenericPopup.BuyButton);
		Assert.True(p.MaxFuel.IsUpgrading());
		Assert.Equal(1000 - 100, p.Gears);

		// The one mechanic is busy: the fill rate is refused with the mechanic popup and costs nothing.
		Press(Parts.FillRate);
		Press(Parts.Generals.UpgradeButton);
		Press(Parts.GenericPopup.BuyButton);
		Assert.True(Parts.MechanicPopup.gameObject.activeSelf);
		Assert.False(p.FillrateFuel.IsUpgrading());
		Assert.Equal(1000 - 100, p.Gears);

		TimePasses(p.MaxFuel);
		Assert.Equal(22, p.MaxFuel.MaxFuel);
		Press(Parts.Generals.UpgradeButton);
		Press(Parts.GenericPopup.BuyButton);
		Assert.True(p.FillrateFuel.IsUpgrading());
		Assert.Equal(1000 - 200, p.Gears);
	}

	[Fact]
	public void RushAnUpgrade()
	{
		var p = OpenGarage();
		Press(Parts.TabGenerals);
		Press(Parts.FillRate);
		Press(Parts.Generals.UpgradeButton);
		Press(Parts.GenericPopup.BuyButton);
		int cost = p.FillrateFuel.GetRushCost();
		Assert.True(cost > 0);

		Press(Parts.Generals.RushButton);
		Press(Parts.GenericPopup.BuyButton);
		Assert.False(p.FillrateFuel.IsUpgrading());
		Assert.Equal(120, p.FillrateFuel.EverySeconds);
		Assert.Equal(50 - cost, p.Coins);
	}

	[Fact]
	public void BuyATrick()
	{
		var p = OpenGarage();
		Press(Parts.TabTricks);
		Press(Parts.Tricks.BuyButton);
		Press(Parts.TrickBuy);

		Assert.Equal(2, p.OwnedTricks.Find(t => t.ObjectID == "TRICK_POTATO").Amount);
		Assert.Equal(50 - 10, p.Coins);
	}
}

/// <summary>What the jobs rest on: refusals, prices and times.</summary>
public class GarageRuleTests
{
	[Fact]
	public void PurchasesWithTooFewCoinsOrGearsAreRefusedWithTheirPopup()
	{
		var p = OpenGarage();
		Delegator.I.SetCoins(5 - p.Coins);
		Press(Parts.TabTricks);
		Press(Parts.Tricks.BuyButton);
		Press(Parts.TrickBuy);
		Assert.True(Parts.NoCoins.gameObject.activeSelf);
		Assert.Equal(5, p.Coins);
		Assert.Equal(1, p.OwnedTricks.Find(t => t.ObjectID == "TRICK_POTATO").Amount);

		Delegator.I.SetCurrency(150 - p.Gears);
		Press(Parts.TabCars);
		Press("CAR_VAN");
		Press(Garage.I.CarInfo.BuyButton);
		Press(Parts.CarPopup.BuyButton);
		Assert.True(Parts.NoGears.gameObject.activeSelf);
		Assert.True(Parts.CarPopup.gameObject.activeSelf);
		Assert.False(p.PlayerCars.Find(c => c.ObjectID == "CAR_VAN").ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT));
		Assert.Equal(150, p.Gears);
	}

	[Fact]
	public void PriceFollowsTheStateAndTheRushCostTheTimeLeft()
	{
		var p = OpenGarage();
		var van = p.PlayerCars.Find(c => c.ObjectID == "CAR_VAN");
		var mini = p.PlayerCars.Find(c => c.ObjectID == "CAR_MINI");
		Assert.Equal((200, CURRENCY_TYPE.GEARS), (van.GetPrice(), van.GetCurrencyType()));
		Assert.Equal((350, CURRENCY_TYPE.GEARS), (mini.GetPrice(), mini.GetCurrencyType()));

		// The fill rate's first step takes no time: it is done at once.
		p.FillrateFuel.UpgradeStep = 0;
		Assert.True(p.FillrateFuel.StartUpgrade());
		Assert.Equal((1, false), (p.FillrateFuel.UpgradeStep, p.FillrateFuel.IsUpgrading()));

		Assert.True(mini.StartUpgrade());
		Assert.InRange(mini.UpgradeFinishTick - mini.UpgradeStartTick, TimeSpan.FromSeconds(15).Ticks, TimeSpan.FromSeconds(15.1).Ticks);
		Assert.Equal((2, CURRENCY_TYPE.COINS), (mini.GetPrice(), mini.GetCurrencyType()));
		mini.UpgradeFinishTick = DateTime.UtcNow.AddMinutes(10.5).Ticks;
		Assert.Equal(10, mini.GetRushCost());
		mini.UpgradeFinishTick = DateTime.UtcNow.AddMinutes(61).Ticks;
		Assert.Equal(30, mini.GetRushCost());
		Launch.Frames(3);
		Assert.True(mini.IsUpgrading());
	}

	[Fact]
	public void AFullyUpgradedItemOffersNoUpgrade()
	{
		var p = OpenGarage();
		p.MaxFuel.UpgradeStep = p.MaxFuel.MaxUpgrades();
		Press(Parts.TabGenerals);
		Press(Parts.FuelTank);
		Assert.False(Parts.Generals.UpgradeButton.gameObject.activeSelf);
		Assert.False(p.MaxFuel.StartUpgrade());
		Assert.Equal(1000, p.Gears);
	}
}
