/*
 * Drives the garage through its own UI as a player would. Each test boots a new save to the map
 * through OpenGarage, then clicks with Press, which fails on a hidden button and runs two frames
 * so the click's effects land before the next assertion. GarageJobTests plays whole purchases,
 * upgrades, rushes and trick buys. GarageRuleTests checks the refusals, prices and times those
 * jobs rest on, and reuses the job helpers through the static import. Upgrades finish without
 * waiting because TimePasses moves their finish tick into the past. The assertions reckon from a
 * new save's 1000 gears and 50 coins.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Parts = GameHost.GarageParts;
using static GarageJobTests;

/// <summary>The garage's jobs, each from the map's garage button through its buttons and popup.</summary>
public class GarageJobTests
{
	/// <summary>Boots to the map with trophies won (3: the van and the first trick unlock) and opens the garage.</summary>
	internal static PlayerData OpenGarage(int trophies = 3)
	{
		// A new save folder comes first, so progress left by an earlier test can't change the gear
		// and coin counts asserted below.
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		// Trophies are added on the map before entering, so the garage opens with their unlocks
		// already in place.
		DataMaster.I.AddTrophies(trophies);
		Press(Parts.Enter);
		// The garage singleton, the Garage state and the end of loading must all hold in the same
		// check within the 2000 budget; a false result fails here, before any press reaches a
		// half-built screen.
		Assert.True(GameHost.RunUntil(() => Garage.I && Game.I.state == GameStates.Garage && !DataMaster.I.IsLoading, 2000));
		// A few more frames let the panels settle before their buttons are looked up.
		Launch.Frames(3);
		return DataMaster.I.CurrentPlayer;
	}

	/// <summary>
	/// A button hidden anywhere up its hierarchy fails the test with its name; invoking onClick
	/// alone would succeed on a button the player can't reach.
	/// </summary>
	internal static void Press(Button b)
	{
		Assert.True(b.gameObject.activeInHierarchy, b.name + " is not shown");
		b.onClick.Invoke();
		// Two frames after the click let handlers that run on later updates finish before the
		// caller asserts.
		Launch.Frames(2);
	}

	/// <summary>The entry of a car (in the car panel) or of an item in the given panel's list.</summary>
	internal static void Press(string id, Component panel = null) { Press((panel ? panel : Garage.I.CarInfo).transform.Find(id).GetComponent<Button>()); }

	/// <summary>
	/// Finds the player's entry for a car by object ID, whether bought or not; the van is found
	/// here before it is bought.
	/// </summary>
	internal static PlayerData.OwnedCar Car(PlayerData p, string id) { return p.PlayerCars.Find(c => c.ObjectID == id); }

	/// <summary>The running upgrade's time passes, as if the player came back later.</summary>
	internal static void TimePasses(PlayerData.Upgradable u)
	{
		// One tick before now makes the upgrade due, and the two frames let the game complete it
		// and raise UpgradeStep.
		u.UpgradeFinishTick = DateTime.UtcNow.Ticks - 1;
		Launch.Frames(2);
	}

	/// <summary>
	/// The mini's upgrade costs 350, so 1000 gears become 650, and its first step turns performance
	/// 100 into 120; after the van is bought and upgraded, the mini is reselected and a race from
	/// the map must use its 120.
	/// </summary>
	[Fact]
	public void BuyAndUpgradeTwoCarsThenRaceTheFirstAgainFromTheMap()
	{
		var p = OpenGarage();
		PlayerData.OwnedCar mini = Car(p, "CAR_MINI"), van = Car(p, "CAR_VAN");
		Press(Garage.I.CarInfo.UpgradeButton);
		Press(Parts.CarPopup.BuyButton);
		Assert.True(mini.IsUpgrading());
		Assert.Equal(1000 - 350, p.Gears);
		TimePasses(mini);
		Assert.Equal((1, 100 + 20), (mini.UpgradeStep, mini.CarPerformance));

		// A car not bought yet is only shown; bought, it is the player's car.
		Press("CAR_VAN");
		Assert.Equal(("CAR_MINI", "Van"), (p.SelectedCarID, Garage.I.CarInfo.CarName.text));
		Press(Garage.I.CarInfo.BuyButton);
		Press(Parts.CarPopup.BuyButton);
		Assert.True(van.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT));
		Assert.Equal("CAR_VAN", p.SelectedCarID);
		// After a successful buy the car popup closes itself; the refusal test shows it stays open
		// when gears are short.
		Assert.False(Parts.CarPopup.gameObject.activeSelf);
		// The van's upgrade price is not pinned, so only a drop in gears is checked.
		int gears = p.Gears;
		Press(Garage.I.CarInfo.UpgradeButton);
		Press(Parts.CarPopup.BuyButton);
		TimePasses(van);
		Assert.Equal(1, van.UpgradeStep);
		Assert.True(p.Gears < gears);

		Press("CAR_MINI");
		Assert.Equal("CAR_MINI", p.SelectedCarID);
		LeaveToMap();
		// Level 2 is open because TapStart unlocks it for a player who has only level 1.
		LevelNodeHandler.I.Nodes.Find(n => n.Data.LevelNumber == 2).button.GetComponent<Button>().onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLoad && UnityEngine.Object.FindObjectOfType<PreScreenRace>(), 2000));
		// The race reads the selected car's performance, so the mini's value is expected, not the
		// van's.
		Assert.Equal(mini.CarPerformance, DataMaster.I.GetCarPerformance());
	}

	/// <summary>The garage's back button, and the map's own buttons shown again.</summary>
	internal static void LeaveToMap()
	{
		Press(Parts.Back);
		// The state, the end of loading and the garage button must all hold in one check, or the
		// test fails.
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.MainMenu && !DataMaster.I.IsLoading && Parts.Enter.gameObject.activeInHierarchy, 2000));
	}

	/// <summary>
	/// Each general upgrade costs 100 gears and there is one mechanic: gears go from 1000 to 900,
	/// stay at 900 when the second upgrade is refused, then reach 800 once the first is done.
	/// </summary>
	[Fact]
	public void UpgradeTheFuelTankAndWaitForAFreeMechanicForTheFillRate()
	{
		var p = OpenGarage();
		Press(Parts.TabGenerals);
		// Generals entries are found under the Generals panel, not under the car panel that Press
		// uses by default.
		Press(p.MaxFuel.ObjectID, Parts.Generals);
		Press(Parts.Generals.UpgradeButton);
		Press(Parts.GenericPopup.BuyButton);
		Assert.True(p.MaxFuel.IsUpgrading());
		Assert.Equal(1000 - 100, p.Gears);

		// The one mechanic is busy: the fill rate is refused with the mechanic popup and costs nothing.
		Press(p.FillrateFuel.ObjectID, Parts.Generals);
		Press(Parts.Generals.UpgradeButton);
		Press(Parts.GenericPopup.BuyButton);
		Assert.True(Parts.MechanicPopup.gameObject.activeSelf);
		Assert.False(p.FillrateFuel.IsUpgrading());
		Assert.Equal(1000 - 100, p.Gears);

		TimePasses(p.MaxFuel);
		Assert.Equal(22, p.MaxFuel.MaxFuel);
		// The fill-rate entry is still selected, so the same upgrade button now targets it.
		Press(Parts.Generals.UpgradeButton);
		Press(Parts.GenericPopup.BuyButton);
		Assert.True(p.FillrateFuel.IsUpgrading());
		Assert.Equal(1000 - 200, p.Gears);
	}

	[Fact]
	public void RushAnUpgradeThroughTheRushPopup()
	{
		var p = OpenGarage();
		Press(Parts.TabGenerals);
		Assert.False(Parts.RushPopup.gameObject.activeSelf);
		Press(p.FillrateFuel.ObjectID, Parts.Generals);
		Press(Parts.Generals.UpgradeButton);
		Press(Parts.GenericPopup.BuyButton);
		// The rush cost is read while the upgrade runs, because it depends on the time left; after
		// the rush it is taken from the 50 starting coins.
		int cost = p.FillrateFuel.GetRushCost();
		Assert.True(cost > 0);

		Press(Parts.Generals.RushButton);
		Press(Parts.RushPopup.transform.Find("RushButton").GetComponent<Button>());
		Assert.False(p.FillrateFuel.IsUpgrading());
		Assert.Equal(120, p.FillrateFuel.EverySeconds);
		Assert.Equal(50 - cost, p.Coins);
		Assert.False(Parts.RushPopup.gameObject.activeSelf);
		LeaveToMap();
	}

	/// <summary>
	/// Six trophies put both tricks on sale; each buy raises its amount to 2, and together they
	/// take 10 and 20 of the 50 coins.
	/// </summary>
	[Fact]
	public void BuyTwoTricksFromTheirListEntries()
	{
		var p = OpenGarage(6);
		Press(Parts.TabTricks);
		foreach (string trick in new[] { "TRICK_POTATO", "TRICK_HEATING" })
		{
			Press(trick, Parts.Tricks);
			Press(Parts.Tricks.BuyButton);
			Press(Parts.TrickBuy);
			Assert.Equal(2, p.OwnedTricks.Find(t => t.ObjectID == trick).Amount);
		}
		Assert.Equal(50 - 10 - 20, p.Coins);
	}
}

/// <summary>What the jobs rest on: refusals, prices and times.</summary>
public class GarageRuleTests
{
	/// <summary>
	/// Each refusal leaves the balance and the item unchanged: 5 coins can't buy the trick, 150
	/// gears can't buy the 200-gear van, and 0 coins can't pay for a rush.
	/// </summary>
	[Fact]
	public void PurchasesWithTooFewCoinsOrGearsAreRefusedWithTheirPopup()
	{
		var p = OpenGarage();
		// SetCoins adds a change, so subtracting the balance leaves exactly 5; SetCurrency is used
		// the same way for gears.
		Delegator.I.SetCoins(5 - p.Coins);
		Press(Parts.TabTricks);
		// No entry is pressed, so the buy acts on the trick already selected, the potato checked
		// below.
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

		// A rush with too few coins keeps the upgrade running and its popup open.
		Delegator.I.SetCoins(-p.Coins);
		Press(Parts.TabGenerals);
		Press(p.FillrateFuel.ObjectID, Parts.Generals);
		Press(Parts.Generals.UpgradeButton);
		Press(Parts.GenericPopup.BuyButton);
		Press(Parts.Generals.RushButton);
		Press(Parts.RushPopup.transform.Find("RushButton").GetComponent<Button>());
		Assert.True(p.FillrateFuel.IsUpgrading());
		Assert.True(Parts.RushPopup.gameObject.activeSelf);
		Assert.Equal(0, p.Coins);
	}

	[Fact]
	public void PriceFollowsTheStateAndTheRushCostTheTimeLeft()
	{
		var p = OpenGarage();
		var van = p.PlayerCars.Find(c => c.ObjectID == "CAR_VAN");
		var mini = p.PlayerCars.Find(c => c.ObjectID == "CAR_MINI");
		// Unbought cars are priced in gears: 200 for the van, and 350 for the mini's next upgrade.
		Assert.Equal((200, CURRENCY_TYPE.GEARS), (van.GetPrice(), van.GetCurrencyType()));
		Assert.Equal((350, CURRENCY_TYPE.GEARS), (mini.GetPrice(), mini.GetCurrencyType()));

		// The fill rate's first step takes no time: it is done at once.
		p.FillrateFuel.UpgradeStep = 0;
		// With the step set back to 0, StartUpgrade returns true and completes the step at once.
		Assert.True(p.FillrateFuel.StartUpgrade());
		Assert.Equal((1, false), (p.FillrateFuel.UpgradeStep, p.FillrateFuel.IsUpgrading()));

		Assert.True(mini.StartUpgrade());
		// The mini's first step lasts 15 seconds; the 0.1-second slack allows for time passing
		// between the two clock reads.
		Assert.InRange(mini.UpgradeFinishTick - mini.UpgradeStartTick, TimeSpan.FromSeconds(15).Ticks, TimeSpan.FromSeconds(15.1).Ticks);
		// While upgrading, the price becomes the rush price in coins: 2 with about 15 seconds
		// left.
		Assert.Equal((2, CURRENCY_TYPE.COINS), (mini.GetPrice(), mini.GetCurrencyType()));
		mini.UpgradeFinishTick = DateTime.UtcNow.AddMinutes(10.5).Ticks;
		// 10.5 minutes left costs 10 coins and 61 minutes costs 30, so the cost grows with time
		// left but not in proportion.
		Assert.Equal(10, mini.GetRushCost());
		mini.UpgradeFinishTick = DateTime.UtcNow.AddMinutes(61).Ticks;
		Assert.Equal(30, mini.GetRushCost());
		Launch.Frames(3);
		// A finish an hour away outlasts these frames, so the upgrade keeps running.
		Assert.True(mini.IsUpgrading());
	}

	[Fact]
	public void AFullyUpgradedItemOffersNoUpgrade()
	{
		var p = OpenGarage();
		// UpgradeStep at MaxUpgrades marks the item as fully upgraded: the button hides,
		// StartUpgrade refuses, and gears stay at 1000.
		p.MaxFuel.UpgradeStep = p.MaxFuel.MaxUpgrades();
		Press(Parts.TabGenerals);
		Press(p.MaxFuel.ObjectID, Parts.Generals);
		Assert.False(Parts.Generals.UpgradeButton.gameObject.activeSelf);
		Assert.False(p.MaxFuel.StartUpgrade());
		Assert.Equal(1000, p.Gears);
	}
}
