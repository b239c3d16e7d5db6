// Stand-in for Unity Analytics (UnityEngine.Analytics): keeps every custom event it is sent; while disabled it
// refuses them, as the service does when it cannot take events.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, AnalyticsDisabled }

	public static class Analytics
	{
		public static bool enabled { get; set; } = true;

		/// <summary>The events taken so far, in order: name and data.</summary>
		public static readonly List<KeyValuePair<string, Dictionary<string, object>>> SentEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			if (!enabled) return AnalyticsResult.AnalyticsDisabled;
			SentEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(customEventName,
				eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData)));
			return AnalyticsResult.Ok;
		}
	}
}
