using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Facebook.Unity;
using Prime31;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OnlineTests : IDisposable
{
	public void Dispose()
	{
		PlayGameServices.TestPlayer = null;
		AccessToken.CurrentAccessToken = null;
		GameHost.ServerUrl = Launch.Server.Url;
		GameHost.Multiplayer = false;
	}

	static void Until(Func<bool> done) { Assert.True(GameHost.RunUntil(done, 5000)); }

	static string NewAccount() { return "player-" + Guid.NewGuid().ToString("N"); }

	/// <summary>An address where nothing listens, as when the server is down.</summary>
	static string ClosedPort()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return "http://127.0.0.1:" + port;
	}

	static string ServerUser { get { return Connection.I.GetServerUserID; } }

	/// <summary>Boots on a new machine and waits for the server save's question (the confirm popup).</summary>
	static void BootUntilAsked()
	{
		Launch.NewSaveFolder();
		GameHost.Boot();
		Until(() => GameHost.OnlineParts.Confirm.gameObject.activeSelf);
		Launch.Frames(5);
	}

	/// <summary>Unlocks campaign levels up to last and leaves the app, which saves and uploads.</summary>
	static void UnlockAndUpload(int last)
	{
		for (int level = 2; level <= last; level++)
			DataMaster.I.UnlockLevel(level);
		EngineLoop.SendApplicationPause(true);
		Launch.Frames(1);
	}

	static string ServerSave { get { return Launch.Server.GetData(ServerUser, "PLAYERDATA"); } }

	[Fact]
	public void SignInButtonLinksTheAccountToTheServerUserOnEveryMachine()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		Until(() => Connection.I.PlayerIsAuthenticated());
		string user = ServerUser;
		Assert.False(Connection.I.IsSigned());

		string account = PlayGameServices.TestPlayer = NewAccount();
		bool linked = false;
		Connection.I.GAuthed += reply => linked = true;
		GameHost.OnlineParts.SignIn.onClick.Invoke();
		Assert.True(Connection.I.IsSigned());
		Assert.Equal(account, Connection.I.UserName);
		Until(() => linked);

		// Signed in, the button asks before signing out.
		GameHost.OnlineParts.SignIn.onClick.Invoke();
		Launch.Frames(5);
		GameHost.OnlineParts.ConfirmYes.onClick.Invoke();
		Assert.False(Connection.I.IsSigned());

		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		Until(() => Connection.I.PlayerIsAuthenticated());
		Assert.Equal(user, ServerUser);
	}

	[Fact]
	public void AFailedSignInOffersTheSignInPopupWhoseButtonSignsIn()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		MultiplayerServiceLoginPopup popup = GameHost.OnlineParts.LoginPopup;
		GameHost.OnlineParts.SignIn.onClick.Invoke();
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal("Log in", popup.buttonText.text);
		Assert.Equal(1, PlayerPrefs.GetInt("FailedSignIns"));
		Launch.Frames(10);

		PlayGameServices.TestPlayer = NewAccount();
		GameHost.OnlineParts.PopupLogin.onClick.Invoke();
		Assert.True(Connection.I.IsSigned());
		Assert.False(popup.gameObject.activeSelf);
	}

	[Fact]
	public void TheStartRemovesTheDebugButtonAndTheServerTestPanelItOpens()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		Assert.False(GameHost.OnlineParts.DebugButton);
		Assert.False(GameHost.OnlineParts.TestPanel);
	}

	[Fact]
	public void ConnectingPopupWaitsForTheServerAndCancelCloses()
	{
		GameHost.Multiplayer = true;
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		ConnectionPopup popup = GameHost.OnlineParts.Connecting;
		GameHost.ChallengeParts.MapButton.onClick.Invoke();
		Assert.True(popup.gameObject.activeSelf);
		Until(() => !popup.gameObject.activeSelf);
		Assert.True(GameHost.ChallengeParts.Browser.gameObject.activeSelf);

		GameHost.ServerUrl = ClosedPort();
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		GameHost.ChallengeParts.MapButton.onClick.Invoke();
		Launch.Frames(30);
		popup = GameHost.OnlineParts.Connecting;
		Assert.True(popup.gameObject.activeSelf);
		GameHost.OnlineParts.ConnectingCancel.onClick.Invoke();
		Assert.False(popup.gameObject.activeSelf);
		Assert.False(GameHost.ChallengeParts.Browser.gameObject.activeSelf);
	}

	/// <summary>Publishes a challenge of a shipped kind (Resources/Challenges/[file]) under a new id, unlocked after the level
	/// (1 by default) and running for the next hour.</summary>
	static string Publish(string file, int unlocksAfterLevel = 1)
	{
		string id = "MP_" + Guid.NewGuid().ToString("N");
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		string json = Resources.Load<TextAsset>("Challenges/" + file).text.Replace("\"m_Script\"", "\"OBJECT_TYPE\"");
		json = Regex.Replace(Regex.Replace(json, "\"_id\": \"\\w+\"", "\"_id\": \"" + id + "\""), "\"UnlocksAfterLevel\": \\d+", "\"UnlocksAfterLevel\": " + unlocksAfterLevel);
		Launch.Server.AddChallenge("{\"StartTime\":" + (now - 60000) + ",\"EndTime\":" + (now + 3600000) + "," + json.Trim().Substring(1));
		return id;
	}

	/// <summary>Another player's result, posted as that player's game would.</summary>
	static string PostAsAnotherPlayer(string challengeId, float score)
	{
		using (var http = new System.Net.Http.HttpClient())
		{
			Func<string, string, string> post = (path, form) => http.PostAsync(Launch.Server.Url + path,
				new System.Net.Http.StringContent(form, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded")).Result.Content.ReadAsStringAsync().Result;
			string user = System.Text.Json.JsonDocument.Parse(post("/auth", "DeviceID=" + Guid.NewGuid() + "&Name=Rival")).RootElement.GetProperty("UserID").GetString();
			post("/result", "UserID=" + user + "&ChallengeID=" + challengeId + "&Score=" + score.ToString(System.Globalization.CultureInfo.InvariantCulture));
			return user;
		}
	}

	[Fact]
	public void MultiplayerStartListsServerChallengesAndAPlayedOnesResultJoinsTheServersHighscores()
	{
		string tracktor = Publish("TrackTor/Timed1"), boat = Publish("Boat/Distance1");
		// Its next tier needs level 3, which a new player lacks (levels 1 and 2 are open): the card offers the first.
		Publish("TrackTor/Timed2", 2);
		string rival = PostAsAnotherPlayer(tracktor, 12f);
		GameHost.Multiplayer = true;
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		GameHost.ChallengeParts.MapButton.onClick.Invoke();
		ChallengeBrowser browser = GameHost.ChallengeParts.Browser;
		Until(() => browser.activeElements.Count >= 2);
		ChallengeElement card = browser.activeElements.Select(e => e.Element).First(e => e._Challenge._id == tracktor);
		Assert.Contains(browser.activeElements, e => e.Element._Challenge._id == boat);

		// Played as the challenge tests play TrackTor: the card, the rival list's start, the pre-screen's start, the
		// turnips picked by the pointer, and the pre-screen's continue.
		Challenge challenge = card._Challenge;
		card.NormalButton.GetComponent<Button>().onClick.Invoke();
		HighscorePanel rivals = Array.Find(UIHelper.I.Challenges, p => p.ChallengeType == "TrackTor").RivalList;
		Until(() => !DataMaster.I.IsLoading && rivals.gameObject.activeSelf);
		rivals.StartButton.onClick.Invoke();
		ChallengePreScreenBase preScreen = Array.Find(UIHelper.I.Challenges, p => p.ChallengeType == "ChalTrackTorTimed").PreScreen;
		preScreen.StartButton.onClick.Invoke();
		Until(() => Game.I.state == GameStates.GameLevel);
		ChallengeModeTests.PickUntilOver(null, 10);
		Until(() => Game.I.state == GameStates.GameOverResult);
		ChallengeModeTests.Press(preScreen, "ContinueButton");
		Until(() => rivals.gameObject.activeSelf && challenge.Names.Exists(h => h.PlayerID == rival) && challenge.Names.Exists(h => h.PlayerID == ServerUser));
		// Each entry once, though the list was asked more than once at the same time.
		Launch.Frames(30);
		Assert.Equal(2, rivals.GetComponentsInChildren<HighscoreElement>().Length);
		Assert.InRange(challenge.Names.Find(h => h.PlayerID == ServerUser).Score, 36f, 60f);
	}

	[Fact]
	public void SaveUploadsAndANewMachineTakesTheServerCopyWhenAccepted()
	{
		PlayGameServices.TestPlayer = NewAccount();
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		UnlockAndUpload(3);
		int levels = DataMaster.I.CurrentPlayer.UnlockedLevels.Count;
		Until(() => ServerSave != null);
		Assert.Contains("\"LevelNumber\":3", ServerSave);

		BootUntilAsked();
		GameHost.OnlineParts.ConfirmYes.onClick.Invoke();
		Launch.TapStart();
		Assert.Equal(levels, DataMaster.I.CurrentPlayer.UnlockedLevels.Count);

		// A server copy flagged Override is taken at the next launch without asking.
		string flagged = Regex.Replace(ServerSave.Replace("\"Override\":false", "\"Override\":true"), "\"Coins\":\\d+", "\"Coins\":777");
		using (var http = new System.Net.Http.HttpClient())
			http.Send(new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, Launch.Server.Url + "/data/save") { Content = new System.Net.Http.StringContent(
				"UserID=" + ServerUser + "&ID=PLAYERDATA&Data=" + WebUtility.UrlEncode(flagged), System.Text.Encoding.UTF8, "application/x-www-form-urlencoded") }).EnsureSuccessStatusCode();
		Launch.ToMainMenu();
		Assert.Equal(777, DataMaster.I.CurrentPlayer.Coins);
	}

	// TryShowServerDataLoaded offers the server copy when it has more unlocked levels; declined, the local save
	// stays, and no save with fewer levels than the server copy is uploaded over it.
	[Fact]
	public void DeclinedServerCopyKeepsTheLocalSaveAndIsNeverOverwrittenByLess()
	{
		PlayGameServices.TestPlayer = NewAccount();
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		UnlockAndUpload(4);
		Until(() => ServerSave != null);
		string best = ServerSave;

		BootUntilAsked();
		GameHost.OnlineParts.ConfirmNo.onClick.Invoke();
		Launch.TapStart();
		Assert.DoesNotContain(DataMaster.I.CurrentPlayer.UnlockedLevels, l => l.LevelNumber == 4);
		UnlockAndUpload(3);
		GameHost.RunUntil(() => false, 200);
		Assert.Equal(best, ServerSave);
	}

	[Fact]
	public void WithTheServerDownTheGameStartsOfflineAndSaysSo()
	{
		GameHost.ServerUrl = ClosedPort();
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		Assert.True(Connection.I.IsOffline);
		Assert.False(Connection.I.PlayerIsAuthenticated());
		Assert.Contains(Launch.Log, l => l.Contains("server unreachable") && l.Contains("playing offline on local data"));
	}

	// The code keeps a failed upload in the local save and sends it whole with the next upload.
	[Fact]
	public void FailedUploadStaysLocalAndTheNextUploadSendsIt()
	{
		PlayGameServices.TestPlayer = NewAccount();
		string dir = Launch.NewSaveFolder();
		Launch.ToMainMenu();
		string server = Connection.I.ServerUrl;
		Connection.I.ServerUrl = ClosedPort();
		UnlockAndUpload(3);
		Until(() => Connection.I.IsOffline);
		Assert.Null(ServerSave);
		Assert.Contains("\"LevelNumber\":3", System.IO.File.ReadAllText(System.IO.Path.Combine(dir, "PLAYER.json")));

		Connection.I.ServerUrl = server;
		EngineLoop.SendApplicationPause(true);
		Until(() => ServerSave != null);
		Assert.Contains("\"LevelNumber\":3", ServerSave);
	}

	/// <summary>Level 1 from the map, won with three stars and a trick; the race's result waits for the share popup.</summary>
	static FbPopupUI WinLevelOneWithATrick()
	{
		LevelNodeHandler.I.Nodes.Find(n => n.Data.LevelNumber == 1).button.GetComponent<Button>().onClick.Invoke();
		Until(() => Game.I.state == GameStates.GameLoad && !DataMaster.I.IsLoading && UnityEngine.Object.FindObjectOfType<PreScreenRace>());
		RaceJobTests.StartRace(UnityEngine.Object.FindObjectOfType<PreScreenRace>());
		for (int pick = 0; Delegator.I.CurrentScene.IsAllowedToPickOrbs; pick++)
		{
			if (pick == 0)
				UnityEngine.Object.FindObjectOfType<TrickButtonHandler>().TrickButtons[0].GetComponent<Button>().onClick.Invoke();
			RaceJobTests.Drag(RaceJobTests.FindChain(7));
			GameHost.RunUntil(() => RaceJobTests.CloseTutorialBubbles() && !Delegator.I.CurrentScene.IsAllowedToPickOrbs, 60);
		}
		Until(() => FbPopupUI.I != null);
		Assert.Equal(3, DataMaster.I.GetStars(1));
		Assert.Equal("I pulled off TRICK_POTATO 1 times in one race!", FbPopupUI.I.MessageText.text);
		return FbPopupUI.I;
	}

	static void Press(FbPopupUI popup, string button)
	{
		popup.transform.Find(button).GetComponent<Button>().onClick.Invoke();
		Launch.Frames(1);
		Assert.Null(FbPopupUI.I);
		// The result screen goes on to count up its rewards.
		var result = UnityEngine.Object.FindObjectOfType<ResultHandlerRace>();
		Until(() => result.GearsEarned.text == "30");
	}

	// Facebook's graph API is a stand-in that fails every call, so the post itself can't be made here.
	[Fact]
	public void ARaceWonWithATrickIsOfferedForSharingOnceConsentedAndThePopupSharesOrCloses()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		// The first start's language choice, confirmed, shows the purchases notice; read, the player consents.
		GameHost.OptionParts.LanguageConfirm.onClick.Invoke();
		Launch.Frames(10);
		GameHost.OptionParts.Notice.transform.Find("OkButton").GetComponent<Button>().onClick.Invoke();
		Assert.True(Connection.I.HasConsent);
		AccessToken.CurrentAccessToken = new AccessToken("token", "fb-user");
		// A trick bought in the garage, for the race.
		DataMaster.I.AddTrophies(3);
		GarageJobTests.Press(GameHost.GarageParts.Enter);
		Until(() => Garage.I && Game.I.state == GameStates.Garage && !DataMaster.I.IsLoading);
		Launch.Frames(3);
		foreach (Button b in new[] { GameHost.GarageParts.TabTricks, GameHost.GarageParts.Tricks.BuyButton, GameHost.GarageParts.TrickBuy, GameHost.GarageParts.Back })
			GarageJobTests.Press(b);
		Until(() => Game.I.state == GameStates.MainMenu && !DataMaster.I.IsLoading && LevelNodeHandler.I);
		Press(WinLevelOneWithATrick(), "ShareButton");
		Assert.Contains("Log: Share failed: Graph API unavailable", Launch.Log);

		Launch.ToMainMenu();
		Press(WinLevelOneWithATrick(), "CloseButton");
		Assert.DoesNotContain(Launch.Log, l => l.Contains("Share"));
	}
}
