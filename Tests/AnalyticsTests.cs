using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;
using GarageParts = GameHost.GarageParts;

/// <summary>The analytics events: kept in their file under the save folder until the service takes them.</summary>
public class AnalyticsJobTests
{
	static string[] Waiting(string dir)
	{
		string path = Path.Combine(dir, "Analytics_GameEvents.json");
		if (!File.Exists(path))
			return new string[0];
		var store = JsonUtility.FromJson<MyAnalytics.AnalyticsBase.Store>(File.ReadAllText(path));
		return store.unsent.Select(e => e.name).ToArray();
	}

	static void BuyTheVan()
	{
		DataMaster.I.AddTrophies(3);
		GarageJobTests.Press(GarageParts.Enter);
		Assert.True(GameHost.RunUntil(() => Garage.I && Game.I.state == GameStates.Garage && !DataMaster.I.IsLoading, 2000));
		Launch.Frames(3);
		GarageJobTests.Press("CAR_VAN");
		GarageJobTests.Press(Garage.I.CarInfo.BuyButton);
		GarageJobTests.Press(GarageParts.CarPopup.BuyButton);
	}

	/// <summary>From the map's first level node, the player picks the longest chains, closing the tutorial's
	/// bubbles, until the race is over.</summary>
	static void RaceLevelOne()
	{
		LevelNodeHandler.I.Nodes.Find(n => n.Data.LevelNumber == 1).button.GetComponent<Button>().onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLoad && !DataMaster.I.IsLoading && Object.FindObjectOfType<PreScreenRace>(), 2000));
		RaceJobTests.StartRace(Object.FindObjectOfType<PreScreenRace>());
		while (Delegator.I.CurrentScene.IsAllowedToPickOrbs)
		{
			RaceJobTests.Drag(RaceJobTests.FindChain(7));
			GameHost.RunUntil(() =>
			{
				RaceJobTests.CloseTutorialBubbles();
				return !Delegator.I.CurrentScene.IsAllowedToPickOrbs || (Game.I.playerCanPick && RaceJobTests.Board().Count == 35);
			}, 1000);
			Launch.Frames(5);
		}
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult, 3000));
	}

	[Fact]
	public void EventsWaitInTheirFileAcrossARestartUntilSent()
	{
		string dir = Launch.NewSaveFolder();
		Launch.ToMainMenu();
		// The service takes no events: the car's waits in the file, across a restart.
		Analytics.enabled = false;
		try
		{
			BuyTheVan();
			Assert.Equal(new[] { "Garage:BoughtCar:CAR_VAN" }, Waiting(dir));
			Launch.ToMainMenu();
			Assert.Equal(new[] { "Garage:BoughtCar:CAR_VAN" }, Waiting(dir));
		}
		finally
		{
			Analytics.enabled = true;
		}

		// With the service back, the level's first event takes the waiting one with it.
		Analytics.SentEvents.Clear();
		RaceLevelOne();
		string[] sent = Analytics.SentEvents.Select(e => e.Key).Where(k => !k.StartsWith("LevelStart")).ToArray();
		Assert.Equal("Garage:BoughtCar:CAR_VAN", sent[0]);
		Assert.Contains("LevelEnd:ENGLAND:PlayTime:1", sent);
		Assert.False(File.Exists(Path.Combine(dir, "Analytics_GameEvents.json")));
	}
}

/// <summary>The rules the events rest on.</summary>
public class AnalyticsRuleTests
{
	[Fact]
	public void ASentEventLeavesNoFileAndHandsNoDataToTheNext()
	{
		string dir = Launch.NewSaveFolder();
		Launch.ToMainMenu();
		Analytics.SentEvents.Clear();
		AnalyticsHandler.I.CarBought("CAR_VAN");
		AnalyticsHandler.I.AdResult(true, "RUSH_SHAVE", 5);

		var car = Analytics.SentEvents[0];
		Assert.Equal("Garage:BoughtCar:CAR_VAN", car.Key);
		Assert.Equal(new[] { "value", "level", "installedDaysAgo", "gameTimeMinutes" }, car.Value.Keys);
		var ad = Analytics.SentEvents[1];
		Assert.Equal("Ads:Watched:RUSH_SHAVE", ad.Key);
		Assert.Equal(new[] { "value" }, ad.Value.Keys);
		Assert.Equal(5.0, ad.Value["value"]);
		Assert.False(File.Exists(Path.Combine(dir, "Analytics_GameEvents.json")));
	}
}
