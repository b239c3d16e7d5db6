using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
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

	[Fact]
	public void EventsWaitInTheirFileAcrossARestartUntilSent()
	{
		string dir = Launch.NewSaveFolder();
		Launch.ToMainMenu();
		Analytics.SentEvents.Clear();
		Analytics.enabled = false;
		try
		{
			BuyTheVan();
			Assert.Equal(new[] { "Garage:BoughtCar:CAR_VAN" }, Waiting(dir));

			Launch.ToMainMenu();
			Assert.Equal(new[] { "Garage:BoughtCar:CAR_VAN" }, Waiting(dir));

			Analytics.enabled = true;
			AnalyticsHandler.I.TutorialCompleted();
			Assert.Equal(new[] { "Garage:BoughtCar:CAR_VAN", "Progress:TutorialCompleted" }, Analytics.SentEvents.Select(e => e.Key));
			Assert.False(File.Exists(Path.Combine(dir, "Analytics_GameEvents.json")));
		}
		finally
		{
			Analytics.enabled = true;
		}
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
