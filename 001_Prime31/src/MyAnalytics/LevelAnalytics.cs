/*
 * Singleton analytics channel for levels that sends and deletes data without file storage and
 * measures play time with Time.time.
 */
using UnityEngine;

namespace MyAnalytics
{
	public class LevelAnalytics : AnalyticsBase
	{
		public static LevelAnalytics I = new LevelAnalytics();

		private double levelStartTime;
		private float levelPlayTimer;


		private LevelAnalytics()
		{
			setNewDataToFile = false;
			loadDataFromFile = false;
			sendDataToServer = true;
			deleteSendedData = true;
		}


		public bool StartPlayTimer()
		{
			levelStartTime = Time.time;
			// Returns false if Time.time was 0 when the timer started.
			return levelStartTime != 0;
		}

		public float TryGetPlayTime()
		{
			// Before any start, this counts from time 0.
			return (float)(Time.time - levelStartTime);
		}
	}
}
