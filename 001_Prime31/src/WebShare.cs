using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook.Unity;

/// <summary>Offers the waiting share text (ShareMessages) in a popup and posts it to the player's Facebook feed.</summary>
public class WebShare : MonoBehaviour
{
	public static WebShare I;

	public FbPopupUI PopupPrefab;

	void Awake()
	{
		I = this;
	}

	/// <summary>Shows the share popup when the moment is worth it and the player has consented; true while it is up.</summary>
	public bool ShowFbShare(bool worthSharing)
	{
		string message = ShareMessages.Take();
		if (!worthSharing || message == null || PopupPrefab == null || !Connection.I.HasConsent)
			return false;
		Instantiate(PopupPrefab, transform).Setup(message);
		return FbPopupUI.I != null;
	}

	/// <summary>Posts to the feed, logging in to Facebook first when needed.</summary>
	public void Share(string message, Action<bool> onDone = null)
	{
		if (!FB.IsLoggedIn)
		{
			Connection.I.TryLoginFB(ok =>
			{
				if (ok) Share(message, onDone);
				else if (onDone != null) onDone(false);
			});
			return;
		}
		FB.API("me/feed", HttpMethod.POST, result =>
		{
			bool ok = string.IsNullOrEmpty(result.Error) && !result.Cancelled;
			Debug.Log(ok ? "Shared: " + message : "Share failed: " + result.Error);
			if (onDone != null) onDone(ok);
		}, new Dictionary<string, string> { { "message", message } });
	}
}
