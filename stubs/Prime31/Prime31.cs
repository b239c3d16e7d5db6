// Stand-in for the Prime31 Play Games Services plugin (and the GUI base of its Game Center one): nobody is signed in
// unless a test names a player in PlayGameServices.TestPlayer; authentication then succeeds, else it fails.
using System;
using UnityEngine;

namespace Prime31
{
	/// <summary>Base of the plugins' on-screen test menus.</summary>
	public class MonoBehaviourGUI : MonoBehaviour { }

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;

		internal static void Authenticated(string player)
		{
			if (player != null) authenticationSucceededEvent?.Invoke(player);
			else authenticationFailedEvent?.Invoke("Not signed in");
		}
	}

	public static class PlayGameServices
	{
		/// <summary>The player the device would sign in; null (the default) means sign-in fails.</summary>
		public static string TestPlayer;

		public static void authenticate() => GPGManager.Authenticated(TestPlayer);

		/// <summary>Keeps no session, so there is nothing to end.</summary>
		public static void signOut() { }
	}
}
