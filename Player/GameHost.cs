using System;
using System.Reflection;
using System.Reflection.Emit;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the engine's part: registers what each scene holds and creates the first scene, with the inspector
/// values that the scene files would hold read from Resources/Scenes. The start and the tests boot through it.
/// </summary>
public static partial class GameHost
{
	/// <summary>Where Connection and the socket point; the start and the tests set it to the server stand-in.</summary>
	public static string ServerUrl;

	/// <summary>The scene's challenge setting: true leaves the single player asset unset, so the server's challenges run.</summary>
	public static bool Multiplayer;

	/// <summary>Clears the engine and loads the first scene, as Unity does at launch.</summary>
	public static void Boot()
	{
		EngineLoop.Reset();
		ResetStatics();
		// The last launch's objects are finalised now, while no script's statics point anywhere.
		GC.Collect();
		GC.WaitForPendingFinalizers();
		RegisterScenes();
		SceneManager.LoadScene(LevelScenes.MainScene.ToString());
	}

	/// <summary>
	/// Runs frames until the condition holds, maxFrames have run or 20 s have passed; true if it held. Each frame
	/// leaves the server's answers a moment to come in.
	/// </summary>
	public static bool RunUntil(Func<bool> done, int maxFrames = 20000)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		for (int i = 0; i < maxFrames && !EngineLoop.QuitRequested && clock.Elapsed.TotalSeconds < 20; i++)
		{
			if (done())
				return true;
			EngineLoop.Frame();
			System.Threading.Thread.Sleep(1);
		}
		return done();
	}

	/// <summary>The title screen's start button.</summary>
	public static Button StartButton;

	/// <summary>True once the title screen shows its start button and the player's data is in.</summary>
	public static bool TitleReady()
	{
		return StartButton && StartButton.gameObject.activeInHierarchy && Time.time > 1f && DataMaster.I && DataMaster.I.PlayerDataFinalized;
	}

	/// <summary>
	/// A new launch starts a new process, so the scripts' static fields start over: each is cleared and the
	/// class's static initialiser run again.
	/// </summary>
	static void ResetStatics()
	{
		foreach (Type t in typeof(Game).Assembly.GetTypes())
		{
			if (t.IsGenericTypeDefinition)
				continue;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!f.IsLiteral && !f.IsInitOnly)
					f.SetValue(null, null);
			}
			if (t.TypeInitializer != null)
				runAgain(t.TypeInitializer);
		}
	}

	// Reflection will not run a static constructor twice, so it is called from IL.
	static void runAgain(ConstructorInfo typeInitializer)
	{
		var call = new DynamicMethod("cctor", null, null, typeInitializer.Module, true);
		ILGenerator il = call.GetILGenerator();
		il.Emit(OpCodes.Call, typeInitializer);
		il.Emit(OpCodes.Ret);
		call.Invoke(null, null);
	}

	static bool registered;

	static void RegisterScenes()
	{
		if (registered)
			return;
		registered = true;
		SceneManager.RegisterScene(LevelScenes.MainScene.ToString(), BuildMainScene);
		SceneManager.RegisterScene("CarContainerScene", BuildCarContainerScene);
		SceneManager.RegisterScene(LevelScenes.MapScene.ToString(), BuildMapScene);
		RegisterRaceScenes();
		RegisterChallengeScenes();
		RegisterGarageScenes();
	}

	// Each part of the game adds what its scenes hold in its own file (GameHost.[Part].cs).
	static partial void RegisterRaceScenes();
	static partial void RegisterChallengeScenes();
	static partial void RegisterGarageScenes();
	static partial void AddRaceParts(GameObject ui);
	static partial void AddMoreMovesParts(GameObject ui);
	static partial void AddChallengeParts(GameObject ui);
	static partial void AddGarageParts(GameObject ui);
	static partial void AddShopParts(GameObject ui);
	static partial void AddRewardParts(GameObject ui);
	static partial void AddOptionParts(GameObject ui);
	static partial void AddOnlineParts(GameObject ui);
	static partial void AddToolParts(GameObject ui);
	static partial void AddMapParts(GameObject map);
	static partial void AddMapRewardParts(GameObject map);

	/// <summary>A new object of the scene being built, under parent if one is given.</summary>
	public static GameObject Make(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>A button under parent whose click calls the scene's method, as the inspector wires it (no call if none is given).</summary>
	public static Button MakeButton(string name, Transform parent, UnityEngine.Events.UnityAction call)
	{
		var button = Make(name, parent).AddComponent<Button>();
		if (call != null)
			UnityEventTools.AddVoidPersistentListener(button.onClick, call);
		return button;
	}

	/// <summary>Adds T and, when data is named, overwrites its fields from Resources/Scenes/[data].json.</summary>
	public static T Add<T>(GameObject go, string data = null) where T : Component
	{
		T c = go.AddComponent<T>();
		Fill(c, data);
		return c;
	}

	public static void Fill(object target, string data)
	{
		if (data == null)
			return;
		var text = Resources.Load<TextAsset>("Scenes/" + data);
		if (text == null)
			throw new InvalidOperationException("missing scene data Resources/Scenes/" + data + ".json");
		JsonUtility.FromJsonOverwrite(text.text, target);
	}

	static void BuildMainScene()
	{
		var hub = Make("Delegator");
		Add<Delegator>(hub);

		var connection = Add<Connection>(Make("Connection"), "Connection");
		if (ServerUrl != null)
			connection.ServerUrl = ServerUrl;

		var ui = Make("Canvas");
		var loading = Add<LoadingScreen>(Make("LoadingScreen", ui.transform));
		loading.LoadingPanel = Make("LoadingPanel", loading.transform);
		Add<Translation>(ui);
		Add<UIHelper>(ui);
		Add<MessageSystem>(Make("MessageSystem", ui.transform)).MessageText = Make("MessageText", ui.transform).AddComponent<UnityEngine.UI.Text>();
		Add<UICounterHandler>(ui);
		Add<UIParticleHandler>(ui);
		Add<GameUIInformationDisplay>(Make("InformationDisplay", ui.transform));
		Add<MusicManager>(Make("MusicManager"));
		Add<BackController>(Make("BackController"));

		var dm = Make("DataMaster");
		var dataMaster = Add<DataMaster>(dm, "DataMaster");
		dataMaster.LoadingCanvas = loading;
		dataMaster.SFX_MIXER = new AudioMixer();
		dataMaster.MUSIC_MIXER = new AudioMixer();
		dataMaster.GarageData = Resources.Load<GaragePriceData>("GaragePrices");
		Add<GeneralUpgrades>(dm, "GeneralUpgrades");

		var game = Make("Game");
		Add<Game>(game);
		Add<GameDataHack>(game, "GameDataHack");
		BuildGameUI(ui);
		Add<TutorialManager>(Make("TutorialManager"), "TutorialManager").CanvasToShowtutorial = ui.AddComponent<Canvas>();
		Add<UnlockManager>(Make("UnlockManager", ui.transform));
		Add<IAPManager>(Make("IAPManager"));
		Add<ShopManager>(Make("ShopManager"), "ShopManager");
		Add<PlayerRewarder>(Make("PlayerRewarder", ui.transform));
		Add<PushNotificationsHandler>(Make("PushNotificationsHandler"), "PushNotificationsHandler");

		AddRaceParts(ui);
		AddMoreMovesParts(ui);
		AddChallengeParts(ui);
		AddGarageParts(ui);
		AddShopParts(ui);
		AddRewardParts(ui);
		AddOptionParts(ui);
		AddOnlineParts(ui);
		AddToolParts(ui);
	}

	static void BuildGameUI(GameObject ui)
	{
		var go = Make("GameUI", ui.transform);
		go.AddComponent<Canvas>();
		var gameUI = Add<GameUI>(go);
		gameUI.WideCanvas = Make("WideCanvas", ui.transform).AddComponent<Canvas>();
		gameUI.LevelLoadingPanels = new[] { Panel("TitlePanel", go), Panel("LevelLoadingPanel", go) };
		StartButton = Make("StartButton", gameUI.LevelLoadingPanels[0].transform).AddComponent<Button>();
		// The unlock windows wait while the title shows.
		UnityEngine.Object.FindObjectOfType<DataMaster>().TitleScreen = gameUI.LevelLoadingPanels[0];
		UnityEventTools.AddVoidPersistentListener(StartButton.onClick, gameUI.StartButtonPressed);
		gameUI.MapScreenPanel = Panel("MapScreenPanel", go);
		gameUI.RacePanel = Panel("RacePanel", go);
		gameUI.SpecialStagePanel = Panel("SpecialStagePanel", go);
		gameUI.GamePausedPanel = Panel("GamePausedPanel", go);
		gameUI.GameOverPanel = Panel("GameOverPanel", go);
		gameUI.GameOverResultPanel = Panel("GameOverResultPanel", go);
	}

	/// <summary>An inactive child, as the scene's panels start.</summary>
	public static GameObject Panel(string name, GameObject parent)
	{
		var go = Make(name, parent.transform);
		go.SetActive(false);
		return go;
	}

	static void BuildCarContainerScene()
	{
		// The challenge asset is first read once DataMaster is awake, as its own Awake reads DataMaster.I.
		DataMaster.I.ChallengesAsset = ScriptableObject.CreateInstance<ChallengeManager>();
		if (!Multiplayer)
			DataMaster.I.SingePlayerChallengesAsset = Resources.Load<ChallengesSinglePlayer>("Challenges");
		Add<CarContainer>(Make("CarContainer"), "CarContainer");
	}

	static void BuildMapScene()
	{
		var map = Make("Map");
		Add<LevelNodeHandler>(map, "LevelNodeHandler");
		AddMapParts(map);
		AddMapRewardParts(map);
		AddMapTools(map);
		// The scroller puts the game in its map state as the map starts; its camera looks down on the map.
		var scroller = Add<MapScroller>(map);
		scroller.MapCamera = Make("MapCamera").AddComponent<Camera>();
		scroller.MapCamera.transform.position = new Vector3(0, 10, -10);
		scroller.MapCamera.transform.rotation = Quaternion.Euler(45, 0, 0);
		scroller.ScrolledObject = map.transform;
	}
}
