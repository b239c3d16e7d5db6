/*
 * Singleton analytics channel for the garage that saves data to file, reloads it, sends it and
 * deletes what was sent. It also reports upgrade purchases and rushes to AnalyticsHandler, with a
 * different event name for each upgrade type.
 */
namespace MyAnalytics
{
	public class GarageAnalytics : AnalyticsBase
	{
		public static GarageAnalytics I = new GarageAnalytics();
		/// <summary>
		/// Holds the result of the last TrySendGarageData and is reset at the start of each call.
		/// </summary>
		bool dataIsSended = false;

		private GarageAnalytics()
		{
			ID = "GarageAnalytics";

			setNewDataToFile = true;
			loadDataFromFile = true;
			sendDataToServer = true;
			deleteSendedData = true;
		}

		public bool TrySendGarageData()
		{
			dataIsSended = false;
			// Nothing is sent when no data is pending. The event is named after the current
			// campaign, so a campaign named Desert gives Garage:Desert.
			if(AnalyticsDataIsNotEmpty())
			{
				CampaignData current = DataMaster.I.CurrentCampaign;

				string eventName = current.Name;			
				TrySetEventName("Garage:" + eventName);

				dataIsSended = TrySendToAnalytics();	
			}

			return dataIsSended;
		}

		public override string GetPrefID()
		{
			return "GarageAnalytics";
		}

		public void UpgradeBought(PlayerData.Upgradable u, UpgradeStepBase s)
		{
			// Upgrades are matched by exact runtime type, so subclasses and any other upgrade
			// kinds send nothing.
			if(u.GetType() == typeof(PlayerData.PlayerMaxFuel))
			{
				AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes("Garage:BoughtMaxFuelUpgrade:", "Cost", s.GearUpgradeCost);
			}
			else if(u.GetType() == typeof(PlayerData.PlayerFuelFillRate))
			{
				AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes("Garage:BoughtFuelFillRateUpgrade:", "Cost", s.GearUpgradeCost);
			}
			else if(u.GetType() == typeof(PlayerData.OwnedCar))
			{
				// The selected car ID is included in the event, so car 3 gives
				// Garage:BoughtCarUpgrade:3: with the step's GearUpgradeCost.
				AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes("Garage:BoughtCarUpgrade:" + DataMaster.I.CurrentPlayer.SelectedCarID + ":", "Cost", s.GearUpgradeCost);
			}
		}

		public void UpgradeRushed(PlayerData.Upgradable u, int cost)
		{
			if(u.GetType() == typeof(PlayerData.PlayerMaxFuel))
			{
				// Rushed events send the given cost directly instead of a step's GearUpgradeCost.
				AnalyticsHandler.I.TrySendToGameAnalytics("Garage:RushedMaxFuelUpgrade", cost);
			}
			else if(u.GetType() == typeof(PlayerData.PlayerFuelFillRate))
			{
				AnalyticsHandler.I.TrySendToGameAnalytics("Garage:RushedFuelFillRateUpgrade:", cost);
			}
			else if(u.GetType() == typeof(PlayerData.OwnedCar))
			{
				AnalyticsHandler.I.TrySendToGameAnalytics("Garage:RushedCarUpgrade:" + DataMaster.I.CurrentPlayer.SelectedCarID, cost);
			}
		}
	}
}
