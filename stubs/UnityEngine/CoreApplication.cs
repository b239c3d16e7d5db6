// Stand-in for Unity's Application: paths, platform facts, Quit (ends the frame loop), OpenURL (recorded only).
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		/// <summary>$UNITY_PERSISTENT_DATA_PATH, else ~/.local/share/unity-standin/game; created when asked for.</summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "unity-standin", "game");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		/// <summary>
		/// Fixed here: always LinuxPlayer, and reachability is always a local network, where Unity
		/// reports the running device and its connection.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static string version { get { return "1.0"; } }
		public static string identifier { get { return "com.standin.game"; } }
		public static int targetFrameRate { get; set; } = -1;
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void Quit() { EngineLoop.QuitRequested = true; }
		public static void OpenURL(string url) { EngineLoop.OpenedUrls.Add(url); Debug.Log("OpenURL " + url); }
	}
}
