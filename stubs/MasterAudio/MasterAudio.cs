// Stand-in for the MasterAudio sound package (DarkTonic.MasterAudio): plays nothing, records what was asked.
using System;
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
	/// <summary>Marks a string field as naming a sound group.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SoundGroupAttribute : Attribute { }

	/// <summary>Marks a string field as naming a custom event.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class MasterCustomEventAttribute : Attribute { }

	public static class MasterAudio
	{
		/// <summary>Every request in the order asked, as "Method group" (plus " variation" when one is named).</summary>
		public static readonly List<string> Requests = new List<string>();

		static void Record(string method, string group, string variation = null)
		{
			lock (Requests) Requests.Add(variation == null ? method + " " + group : method + " " + group + " " + variation);
		}

		public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f,
			string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
			=> Record("PlaySound", sType, variationName);

		public static void StopAllOfSound(string sType) => Record("StopAllOfSound", sType);

		public static void FadeOutAllOfSound(string sType, float fadeTime) => Record("FadeOutAllOfSound", sType);

		public static void ChangeVariationPitch(string sType, bool changeAllVariations, string variationName, float pitch)
			=> Record("ChangeVariationPitch", sType, variationName);

		public static void ChangeBusPitch(string busName, float pitch) => Record("ChangeBusPitch", busName);

		/// <summary>Any named group counts as existing, so its play request is recorded.</summary>
		public static bool SoundGroupExists(string sType) => !string.IsNullOrEmpty(sType);
	}
}
