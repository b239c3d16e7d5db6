// Stand-in for the Prime31 Play Games Services and Game Center plugins: nobody is signed in unless a test names a
// player (PlayGameServices.TestPlayer / GameCenterBinding.TestPlayer); authentication then succeeds, else it fails.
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
		static bool signedIn;

		public static void authenticate()
		{
			signedIn = TestPlayer != null;
			GPGManager.Authenticated(TestPlayer);
		}

		public static bool isSignedIn() => signedIn;

		public static void signOut() => signedIn = false;
	}

	public static class GameCenterManager
	{
		public static event Action playerAuthenticatedEvent;
		public static event Action<string> playerFailedToAuthenticateEvent;

		internal static void Authenticated(bool ok)
		{
			if (ok) playerAuthenticatedEvent?.Invoke();
			else playerFailedToAuthenticateEvent?.Invoke("Not signed in");
		}
	}

	public static class GameCenterBinding
	{
		/// <summary>The player the device would sign in; null (the default) means sign-in fails.</summary>
		public static string TestPlayer;
		static bool authenticated;

		public static void authenticateLocalPlayer()
		{
			authenticated = TestPlayer != null;
			GameCenterManager.Authenticated(authenticated);
		}

		public static bool isPlayerAuthenticated() => authenticated;

		public static string playerAlias() => authenticated ? TestPlayer : null;
	}
}
