using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;
using Facebook.Unity;

/// <summary>
/// The game's client for its server: platform sign-in and server authentication, the server copy of the
/// player data, challenge results, challenges and highscores, the version check, consent and the realtime socket.
/// Every request is a form post to ServerUrl + path. When the server can't be reached, requests fail, the game
/// goes on with its local data and this says so in the log.
/// </summary>
public class Connection : MonoBehaviour
{
	public static Connection I;

	/// <summary>Fired whenever authentication gives a different server user id.</summary>
	public static event Action OnPlayerIDChanged;

	[Tooltip("Address of the game's server.")]
	public string ServerUrl = "http://game-server.example:8080";
	[Tooltip("Store page opened by the update and rating prompts; empty opens nothing.")]
	public string StoreUrl = "";

	/// <summary>Server replies to authentication, for the test panel.</summary>
	public event Action<string> GAuthed;

	/// <summary>Name of the signed-in platform account.</summary>
	public string UserName { get; private set; }
	public string DisplayName { get { return string.IsNullOrEmpty(UserName) ? serverName : UserName; } }
	/// <summary>The server's id of this player; null until authenticated.</summary>
	public string GetServerUserID { get; private set; }
	public bool IsLatestVersion { get; private set; }
	public bool IsMandatoryUpdate { get; private set; }
	public bool HasConsent { get { return PlayerPrefs.GetInt("Consent", 0) == 1; } }
	public bool IsOffline { get; private set; }

	const string PATH_AUTH = "/auth", PATH_VERSION = "/version", PATH_DATA_LOAD = "/data/load", PATH_DATA_SAVE = "/data/save",
		PATH_RESULT = "/result", PATH_CHALLENGES = "/challenges", PATH_HIGHSCORES = "/highscores";

	[Serializable]
	class AuthReply { public string UserID; public string Name; }
	[Serializable]
	class VersionReply { public string Latest; public string Minimum; }

	string serverName, accountID;
	bool signed, authenticating, authAgain, firstFacebookAuth;
	bool dataAsked, serverCopyGiven;
	readonly List<Action<bool, string>> afterAuth = new List<Action<bool, string>>();
	ConnectionWebSocket socket;

	void Awake()
	{
		I = this;
		IsLatestVersion = true;
	}

	void OnEnable()
	{
		GPGManager.authenticationSucceededEvent += onSignedIn;
		GPGManager.authenticationFailedEvent += onSignInFailed;
	}

	void OnDisable()
	{
		GPGManager.authenticationSucceededEvent -= onSignedIn;
		GPGManager.authenticationFailedEvent -= onSignInFailed;
	}

	void Start()
	{
		Post(PATH_VERSION, Form("Version", Application.version), onVersion);
		// Silent sign-in first, so the first authentication already names the account.
		TrySignIn(false);
		TryAuthenticate();
	}

	#region Sign-in and authentication
	public bool IsSigned() { return signed; }

	public bool PlayerIsAuthenticated() { return !string.IsNullOrEmpty(GetServerUserID); }

	public void TrySignIn(bool interactive)
	{
		signInInteractive = interactive;
		PlayGameServices.authenticate();
	}
	bool signInInteractive;

	public void TrySignOut()
	{
		PlayGameServices.signOut();
		signed = false;
		UserName = null;
		accountID = null;
	}

	void onSignedIn(string player)
	{
		if (I != this)
			return;
		signed = true;
		UserName = player;
		accountID = player;
		PlayerPrefs.SetInt("FailedSignIns", 0);
		Reauth();
	}

	void onSignInFailed(string error)
	{
		if (I != this)
			return;
		Debug.Log("Sign-in failed: " + error);
		// A failed sign-in that the player asked for is counted, and the sign-in popup offers to try again.
		if (signInInteractive)
		{
			PlayerPrefs.SetInt("FailedSignIns", PlayerPrefs.GetInt("FailedSignIns") + 1);
			Delegator.I.TryGivePopup("POPUP_MULTIPLAYER_LOGIN", error);
		}
	}

	public void TryAuthenticate()
	{
		if (!PlayerIsAuthenticated())
			authenticate(null);
	}

	/// <summary>Authenticates again, e.g. after the linked accounts changed.</summary>
	public void Reauth()
	{
		authenticate(null);
	}

	/// <summary>Authenticates and hands the server's reply to onReply.</summary>
	public void SendAuth(Action<string> onReply)
	{
		authenticate((ok, reply) => { if (onReply != null) onReply(reply); });
	}

	public void RunWhenAuthenticated(Action action)
	{
		if (PlayerIsAuthenticated())
			action();
		else
			authenticate((ok, reply) => { if (ok) action(); });
	}

	void authenticate(Action<bool, string> then)
	{
		if (then != null)
			afterAuth.Add(then);
		if (authenticating)
		{
			authAgain = true;
			return;
		}
		authenticating = true;
		WWWForm form = Form("DeviceID", deviceID);
		form.AddField("Name", DataMaster.I != null && DataMaster.I.CurrentPlayer != null ? DataMaster.I.CurrentPlayer.PlayerName : string.Empty);
		if (!string.IsNullOrEmpty(accountID))
			form.AddField("AccountID", accountID);
		if (FB.IsLoggedIn)
			form.AddField("FBID", AccessToken.CurrentAccessToken.UserId);
		Post(PATH_AUTH, form, onAuthenticated);
	}

	void onAuthenticated(bool ok, string reply)
	{
		authenticating = false;
		if (authAgain)
		{
			authAgain = false;
			authenticate(null);
			return;
		}
		if (ok)
			setUser(JsonUtility.FromJson<AuthReply>(reply));
		if (GAuthed != null)
			GAuthed(reply);
		var waiting = new List<Action<bool, string>>(afterAuth);
		afterAuth.Clear();
		foreach (var w in waiting)
			w(ok, reply);
	}

	void setUser(AuthReply auth)
	{
		string previous = GetServerUserID;
		serverName = auth.Name;
		GetServerUserID = auth.UserID;
		if (previous != auth.UserID && OnPlayerIDChanged != null)
			OnPlayerIDChanged();
		// A linked account can bring a server copy this device has not seen yet.
		bool firstFB = firstFacebookAuth;
		firstFacebookAuth = false;
		if (dataAsked && (firstFB || (previous != null && previous != auth.UserID && !serverCopyGiven)))
			askServerData(firstFB);
		openSocket();
	}

	string deviceID
	{
		get
		{
			if (!PlayerPrefs.HasKey("DeviceID"))
				PlayerPrefs.SetString("DeviceID", Guid.NewGuid().ToString());
			return PlayerPrefs.GetString("DeviceID");
		}
	}
	#endregion

	#region Facebook
	public bool IsLoggedFB() { return FB.IsLoggedIn; }

	public void TryLoginFB(Action<bool> onDone)
	{
		FB.LogInWithReadPermissions(null, result =>
		{
			bool ok = FB.IsLoggedIn && !result.Cancelled && string.IsNullOrEmpty(result.Error);
			if (ok)
				FBSendAuth(null);
			else
				Debug.Log("Facebook login failed" + (result.Cancelled ? " (cancelled)" : ": " + result.Error));
			if (onDone != null)
				onDone(ok);
		});
	}

	/// <summary>Links the Facebook account to the server user; the first time, the server copy is asked again.</summary>
	public void FBSendAuth(Action<string> onReply)
	{
		if (!FB.IsLoggedIn)
		{
			if (onReply != null)
				onReply("Not logged in to Facebook");
			return;
		}
		string key = "FBAuthed" + AccessToken.CurrentAccessToken.UserId;
		if (PlayerPrefs.GetInt(key, 0) == 0)
		{
			PlayerPrefs.SetInt(key, 1);
			firstFacebookAuth = true;
		}
		authenticate((ok, reply) => { if (onReply != null) onReply(reply); });
	}
	#endregion

	#region Player data
	/// <summary>The local save is loaded: ask the server copy, DataMaster decides which one to keep.</summary>
	public void LocalPlayerDataLoaded()
	{
		dataAsked = true;
		askServerData(false);
	}

	void askServerData(bool wasFirstFacebookAuth)
	{
		WWWForm form = Form("ID", DataMaster.I.CurrentPlayer.GetUploadID());
		Send(PATH_DATA_LOAD, form, (ok, reply) =>
		{
			// An empty reply means the server has no copy yet.
			bool hasCopy = ok && !string.IsNullOrEmpty(reply);
			serverCopyGiven |= hasCopy;
			DataMaster.I.OnTryLoadDataFromServer(hasCopy, reply, wasFirstFacebookAuth);
		});
	}

	/// <summary>
	/// Sends saved data (e.g. the player data) to the server under its upload id. A failed upload is not kept here:
	/// the data stays in its local save, and DataMaster's next upload sends it whole.
	/// </summary>
	public void UploadData(string uploadID, string json)
	{
		Send(PATH_DATA_SAVE, Form("ID", uploadID, "Data", json), (ok, reply) =>
		{
			if (!ok)
				Debug.LogWarning("Upload of " + uploadID + " failed: " + reply);
		});
	}
	#endregion

	#region Challenges
	public void PostResult(WWWForm result, Action<bool, string> onDone)
	{
		Send(PATH_RESULT, result, onDone);
	}

	/// <summary>All challenges the server runs.</summary>
	public void AskChallenges(Action<bool, string> onDone)
	{
		Send(PATH_CHALLENGES, new WWWForm(), onDone);
	}

	/// <summary>The challenges with these ids, e.g. the player's active and finished ones.</summary>
	public void AskChallenges(IEnumerable<string> ids, Action<bool, string> onDone)
	{
		Send(PATH_CHALLENGES, Form("IDs", string.Join(",", new List<string>(ids).ToArray())), onDone);
	}

	public void AskChallengeHighScores(string challengeID, int count, Action<bool, string> onDone)
	{
		Send(PATH_HIGHSCORES, Form("ChallengeID", challengeID, "Count", count.ToString()), onDone);
	}
	#endregion

	#region Version, rating, consent
	void onVersion(bool ok, string reply)
	{
		if (!ok)
			return;
		VersionReply v = JsonUtility.FromJson<VersionReply>(reply);
		IsLatestVersion = string.IsNullOrEmpty(v.Latest) || compareVersions(Application.version, v.Latest) >= 0;
		IsMandatoryUpdate = !string.IsNullOrEmpty(v.Minimum) && compareVersions(Application.version, v.Minimum) < 0;
	}

	static int compareVersions(string a, string b)
	{
		Version va, vb;
		if (Version.TryParse(a, out va) && Version.TryParse(b, out vb))
			return va.CompareTo(vb);
		return string.CompareOrdinal(a, b);
	}

	public void ShowUpdateRequest()
	{
		Delegator.I.TryGivePopup("POPUP_WARNING", Translation.Translate("ID_UPDATE_REQUIRED"), openStore, string.Empty);
	}

	public void ShowUpdateNotification()
	{
		Delegator.I.TryGiveConfirm("CONFIRM_DEFAULT", "ID_UPDATE_AVAILABLE", openStore, null);
	}

	public void RatingRequest()
	{
		Delegator.I.TryGiveConfirm("CONFIRM_DEFAULT", "ID_RATE_REQUEST", openStore, null);
	}

	void openStore()
	{
		if (!string.IsNullOrEmpty(StoreUrl))
			Application.OpenURL(StoreUrl);
	}

	/// <summary>The player accepted the terms: remembered, and the game goes on.</summary>
	public void ContinueWithConsent()
	{
		PlayerPrefs.SetInt("Consent", 1);
	}
	#endregion

	#region Realtime socket
	/// <summary>Opens the realtime socket beside this once the server answers: ServerUrl with ws scheme, path /RT-ws.</summary>
	void openSocket()
	{
		if (socket != null || GetComponent<ConnectionWebSocket>() != null)
			return;
		ConnectionWebSocket ws = gameObject.AddComponent<ConnectionWebSocket>();
		ws.ServerUrl = "ws" + ServerUrl.TrimEnd('/').Substring(4) + "/RT-ws";
	}

	/// <summary>The socket tells when it opens (itself) or closes (null).</summary>
	public void WebSocketConnection(ConnectionWebSocket ws)
	{
		socket = ws;
	}

	public bool HasWebSocket { get { return socket != null && socket.isOpen(); } }
	#endregion

	#region Requests
	static WWWForm Form(params string[] fields)
	{
		WWWForm form = new WWWForm();
		for (int i = 0; i + 1 < fields.Length; i += 2)
			form.AddField(fields[i], fields[i + 1]);
		return form;
	}

	/// <summary>Posts as the authenticated user, authenticating first when needed.</summary>
	void Send(string path, WWWForm form, Action<bool, string> onDone)
	{
		if (!PlayerIsAuthenticated())
		{
			authenticate((ok, reply) =>
			{
				if (ok && PlayerIsAuthenticated()) Send(path, form, onDone);
				else if (onDone != null) onDone(false, reply);
			});
			return;
		}
		form.AddField("UserID", GetServerUserID);
		Post(path, form, onDone);
	}

	void Post(string path, WWWForm form, Action<bool, string> onDone)
	{
		StartCoroutine(postRoutine(ServerUrl.TrimEnd('/') + path, form, onDone));
	}

	IEnumerator postRoutine(string url, WWWForm form, Action<bool, string> onDone)
	{
		WWW www = new WWW(url, form);
		yield return www;
		bool ok = string.IsNullOrEmpty(www.error);
		// Any answer, even an error status with its text, means the server is there.
		bool reached = ok || !string.IsNullOrEmpty(www.text);
		if (reached == IsOffline)
		{
			IsOffline = !reached;
			Debug.Log(reached ? "Connection: server reached at " + ServerUrl
				: "Connection: server unreachable at " + ServerUrl + " (" + www.error + "), playing offline on local data");
		}
		if (onDone != null)
			onDone(ok, ok ? www.text : www.error);
	}
	#endregion
}
