using System;
using UnityEngine;

namespace MyAnalytics
{
	/// <summary>
	/// The player's times that analytics events carry: real time since the first run, and game time summed
	/// over all runs. Both are kept in PlayerPrefs; ResetData starts them again, as a progress reset makes a
	/// new player.
	/// </summary>
	public class GameAnalytics
	{
		public static GameAnalytics I = new GameAnalytics();

		private const string FirstRunKey = "GameAnalytics_FirstRunTicks";
		private const string GameTimeKey = "GameAnalytics_GameTimeSeconds";

		/// <summary>
		/// Time.realtimeSinceStartup when the game time was last stored.
		/// </summary>
		private float counted;

		private GameAnalytics()
		{
		}

		/// <summary>
		/// The first call ever marks the first run.
		/// </summary>
		public TimeSpan TryGetRealTime()
		{
			if (!PlayerPrefs.HasKey(FirstRunKey))
				PlayerPrefs.SetString(FirstRunKey, DataMaster.UtcNow.Ticks.ToString());
			return DataMaster.UtcNow - new DateTime(long.Parse(PlayerPrefs.GetString(FirstRunKey)), DateTimeKind.Utc);
		}

		/// <summary>
		/// Adds the time since the last call to the stored sum, so the next run goes on from it.
		/// </summary>
		public TimeSpan TryGetTotalGameTime()
		{
			float now = Time.realtimeSinceStartup;
			if (now < counted)
				counted = 0f;
			double total = PlayerPrefs.GetFloat(GameTimeKey, 0f) + (now - counted);
			counted = now;
			PlayerPrefs.SetFloat(GameTimeKey, (float)total);
			return TimeSpan.FromSeconds(total);
		}

		public void ResetData()
		{
			PlayerPrefs.SetString(FirstRunKey, DataMaster.UtcNow.Ticks.ToString());
			PlayerPrefs.SetFloat(GameTimeKey, 0f);
			counted = Time.realtimeSinceStartup;
		}
	}
}
