using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

// The challenges: the single player challenge asset, the map's challenge button, the browser, the result screen
// and each challenge type's card, how-to, pre-screen and rival list on the canvas, and the four challenge scenes.
public static partial class GameHost
{
	/// <summary>The challenge screens, as the player finds them.</summary>
	public static class ChallengeParts
	{
		public static Button MapButton;
		public static ChallengeBrowser Browser;
		public static ChallengeResultScreen ResultScreen;
	}

	// The asset's blocks in order, one challenge type each; block i holds the challenges in Resources/Challenges/[family i]/.
	static readonly string[] challengeFamilies = { "Dunsfold", "Boat", "Robin", "TrackTor" };

	static partial void RegisterChallengeScenes()
	{
		Resources.Register("Challenges", BuildChallengesAsset);
		Resources.Register("Challenges/RewardElement", () =>
		{
			var go = new GameObject("RewardElement");
			go.AddComponent<HighscoreRewardElement>().Amount = Make("Amount", go.transform).AddComponent<Text>();
			return go;
		});
		Resources.Register("Challenges/RewardLine", () => ChallengeRewardLine(null).gameObject);
		Resources.Register("Challenges/Highscore", () => ChallengeFill(new GameObject("Highscore").AddComponent<HighscoreElement>()).gameObject);
		Resources.Register("Challenges/Distance", () => ChallengeMeter<SimpleDistanceUI>("distance"));
		Resources.Register("Challenges/WaterFill", () => ChallengeMeter<UIFillMeter>("waterfill"));
		Resources.Register("Challenges/RoadPiece", () =>
		{
			var go = new GameObject("RoadPiece");
			go.transform.localScale = new Vector3(12f, 1f, 40f);
			go.AddComponent<MeshRenderer>();
			return go;
		});
		Resources.Register("Challenges/CarPreview", () => new GameObject("CarPreview"));
		Resources.Register("Challenges/TrackTor", () =>
		{
			var go = new GameObject("TrackTor");
			go.AddComponent<TrackTorVisuals>().SpeedAnimator = go.AddComponent<Animator>();
			return go;
		});
		SceneManager.RegisterScene(LevelScenes.DunsfoldLevel.ToString(), BuildDunsfoldLevel);
		SceneManager.RegisterScene(LevelScenes.BoatLevel.ToString(), BuildBoatLevel);
		SceneManager.RegisterScene(LevelScenes.RobinLevel.ToString(), BuildRobinLevel);
		SceneManager.RegisterScene(LevelScenes.TrakTorLevel.ToString(), BuildTrackTorLevel);
	}

	/// <summary>The asset: its values from Resources/Challenges/Container, its blocks' challenges and its opponent names.</summary>
	static ChallengesSinglePlayer BuildChallengesAsset()
	{
		var asset = ScriptableObject.CreateInstance<ChallengesSinglePlayer>();
		JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("Challenges/Container").text, asset);
		for (int i = 0; i < asset.ChallengeBlocks.Count; i++)
			asset.ChallengeBlocks[i].Challenges = new List<Challenge>((Challenge[])Resources.LoadAll("Challenges/" + challengeFamilies[i], typeof(Challenge)));
		asset.HighscoreNames = Resources.Load<ChallengesHighscoreCreator>("Challenges/HighscoreNames");
		return asset;
	}

	static partial void AddChallengeParts(GameObject ui)
	{
		// Each reward type's element, for the cards, the rival lists and the result screen.
		var rewarder = ui.transform.Find("PlayerRewarder").GetComponent<PlayerRewarder>();
		var rewardElement = Resources.Load<HighscoreRewardElement>("Challenges/RewardElement");
		foreach (RewardType type in new[] { RewardType.COIN, RewardType.GEAR, RewardType.FUEL })
			foreach (var prefabs in new[] { rewarder.RewardUIChallengeElementObjects, rewarder.RewardUIRivallistObjects, rewarder.RewardUIChallengeResultObjects })
				prefabs.Add(new RewardPrefabType { _RewardType = type, Prefab = rewardElement });

		var helper = ui.GetComponent<UIHelper>();
		var gameUI = ui.transform.Find("GameUI").GetComponent<GameUI>();
		var mapButton = ChallengeFill(Make("ChallengeButton", gameUI.MapScreenPanel.transform).AddComponent<UIMapChallengeButton>());
		ChallengeParts.MapButton = mapButton.gameObject.AddComponent<Button>();
		UnityEditor.Events.UnityEventTools.AddBoolPersistentListener(ChallengeParts.MapButton.onClick, mapButton.OpenChallenges, Multiplayer);

		// The browser is awake in the scene, so that it has found its list, and closed until the player opens it.
		var browser = ChallengeParts.Browser = Add<ChallengeBrowser>(Make("ChallengeBrowser", ui.transform));
		var list = Make("List", browser.transform).AddComponent<ScrollRect>();
		list.content = Make("Content", list.transform).AddComponent<RectTransform>();
		helper.ChallengeBrowser = browser;
		SceneManager.sceneLoaded += closeChallengeBrowser;

		var result = ChallengeParts.ResultScreen = ChallengeFill(Add<ChallengeResultScreen>(Panel("ChallengeResultScreen", ui)));
		result.RewardLine = ChallengeRewardLine(result.transform);
		result.BestScoreLine = ChallengeRewardLine(result.transform);
		helper.ChallengeResultScreen = result;

		var panels = new List<UIHelper.ChallengePanels>();
		ChallengePanelSet<ChalDunsBurnout, ChallengeElementBurnout, ChallengeDunsfoldBurnoutPreScreen>(ui, panels);
		ChallengePanelSet<ChalBoatDistance, ChallengeElementBoatDistance, ChallengeBoatPreScreen>(ui, panels);
		ChallengePanelSet<ChalRobinTimed, ChallengeElementRobinTimed, ChallengeRobinPreScreen>(ui, panels);
		ChallengePanelSet<ChalTrackTorTimed, ChallengeElementTrackTorTimed, ChallengeTrackTorPreScreen>(ui, panels);
		helper.Challenges = panels.ToArray();
	}

	static void closeChallengeBrowser(Scene scene, LoadSceneMode mode)
	{
		SceneManager.sceneLoaded -= closeChallengeBrowser;
		ChallengeParts.Browser.gameObject.SetActive(false);
	}

	/// <summary>
	/// A challenge type's card (a prefab), how-to and pre-screen, and its family's rival list, as UIHelper finds them by
	/// the names that the challenge's attributes give.
	/// </summary>
	static void ChallengePanelSet<TChallenge, TCard, TPreScreen>(GameObject ui, List<UIHelper.ChallengePanels> panels)
		where TChallenge : Challenge where TCard : ChallengeElement where TPreScreen : ChallengePreScreenBase
	{
		string name = typeof(TChallenge).Name;
		Resources.Register("Challenges/Card" + name, () =>
		{
			var card = ChallengeFill(new GameObject(name + "Card").AddComponent<TCard>());
			card.RewardElement = ChallengeRewardLine(card.transform);
			return card.gameObject;
		});
		var preScreen = ChallengeFill(Add<TPreScreen>(Panel(name + "PreScreen", ui)));
		preScreen.RaceStartAnimator = Make("RaceStart", preScreen.transform).AddComponent<Animator>();
		panels.Add(new UIHelper.ChallengePanels
		{
			ChallengeType = name,
			Element = Resources.Load<ChallengeElement>("Challenges/Card" + name),
			HowTo = ChallengeFill(Add<HowToPopup>(Panel(name + "HowTo", ui))),
			PreScreen = preScreen,
		});

		var rivals = ChallengeFill(Add<HighscorePanel>(Panel(typeof(TChallenge).BaseType.Name + "RivalList", ui)));
		rivals.HighscorePrefab = Resources.Load<HighscoreElement>("Challenges/Highscore");
		rivals.LinePrefab = Resources.Load<HighscoreListRewardLine>("Challenges/RewardLine");
		rivals.BestScoreReward = ChallengeRewardLine(rivals.transform);
		panels.Add(new UIHelper.ChallengePanels { ChallengeType = typeof(TChallenge).BaseType.Name, RivalList = rivals });
	}

	/// <summary>A reward line: its stars and the content that its reward elements go in.</summary>
	static HighscoreListRewardLine ChallengeRewardLine(Transform parent)
	{
		var line = Make("RewardLine", parent).AddComponent<HighscoreListRewardLine>();
		line.RewardContent = Make("Rewards", line.transform).transform;
		line.Stars = new[] { Make("Star1", line.transform), Make("Star2", line.transform), Make("Star3", line.transform) };
		return line;
	}

	static GameObject ChallengeMeter<T>(string name) where T : Component
	{
		return ChallengeFill(new GameObject(name).AddComponent<T>()).gameObject;
	}

	/// <summary>A blank child for each of the component's unset object, text, image, button and rect fields, named after the field.</summary>
	static T ChallengeFill<T>(T c) where T : Component
	{
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (!typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) || (UnityEngine.Object)f.GetValue(c) != null)
				continue;
			if (f.FieldType == typeof(GameObject))
				f.SetValue(c, Make(f.Name, c.transform));
			else if (typeof(Text).IsAssignableFrom(f.FieldType) || f.FieldType == typeof(Image) || f.FieldType == typeof(Button) || f.FieldType == typeof(RectTransform))
				f.SetValue(c, Make(f.Name, c.transform).AddComponent(f.FieldType));
		}
		return c;
	}

	/// <summary>The scene's camera and its orbs (the race's orb prefabs), one for each of the scene's pick types.</summary>
	static T ChallengeScene<T>(string name, int orbs) where T : SceneBase
	{
		var camera = Make("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0.5f, -15f);
		camera.AddComponent<Camera>();
		var scene = Add<T>(Make(name));
		scene.BasicCubes = new CubeData[orbs];
		for (int i = 0; i < orbs; i++)
			scene.BasicCubes[i] = new CubeData { Weight = 1, BasicCubePrefab = Resources.Load<GameObject>("Race/Orb" + new[] { "Red", "Blue", "Green" }[i]) };
		return scene;
	}

	/// <summary>Burnout: the player's car on a road that the level spawner lays ahead of it.</summary>
	static void BuildDunsfoldLevel()
	{
		var scene = ChallengeScene<DunsfoldScene>("DunsfoldScene", 3);
		var car = Make("PlayerCar", scene.transform);
		car.AddComponent<Rigidbody>();
		scene.PlayerCar = Add<DunsCar>(car, "DunsCar");
		scene.PlayerCar.ControllerData = ScriptableObject.CreateInstance<CarControllerData>();
		CarContainer cars = Delegator.I.TryGetCarContainer();
		if (!cars.FallbackPreviewPrefab)
			cars.FallbackPreviewPrefab = Resources.Load<GameObject>("Challenges/CarPreview");

		var road = ScriptableObject.CreateInstance<RaceLevelBlock>();
		road.Objects = new RaceLevelBlock.ObjectData { Prefab = Resources.Load<GameObject>("Challenges/RoadPiece"), LocScale = new Vector3(12f, 1f, 40f) };
		var design = ScriptableObject.CreateInstance<RaceLevelDesign>();
		design.Start = design.End = road;
		design.Blocks.Add(road);
		var spawner = Add<LevelSpawner>(Make("LevelSpawner", scene.transform));
		spawner.ForwardDirection = Vector3.forward;
		spawner.DefaultDesign = design;
		spawner.BlockRoot = Make("Road", spawner.transform);
		AddChallengeSceneTools(scene);
	}

	/// <summary>The boat between its side bounds, its obstacle manager and its distance and water meters.</summary>
	static void BuildBoatLevel()
	{
		var scene = ChallengeScene<BoatScene>("BoatScene", 3);
		Make("Toybota", scene.transform).AddComponent<Rigidbody>().gameObject.AddComponent<Toybota>();
		Add<BoatObstManager>(Make("Obstacles", scene.transform));
		scene.LeftBounds = Make("LeftBounds", scene.transform);
		scene.RightBounds = Make("RightBounds", scene.transform);
		scene.UI_HeightMatchingElementPrefabs = new[] { Resources.Load<GameObject>("Challenges/Distance"), Resources.Load<GameObject>("Challenges/WaterFill") };
		AddChallengeSceneTools(scene);
	}

	/// <summary>The rocket and the height bars that follow it.</summary>
	static void BuildRobinLevel()
	{
		var scene = ChallengeScene<RobinScene>("RobinScene", 3);
		scene.Rocket = Make("Rocket").transform;
		var bars = Add<RobinHeightBars>(Make("HeightBars", scene.transform));
		bars.ObjectToTrack = scene.Rocket;
		bars.MedalBars = new[] { Make("Bronze", bars.transform).transform, Make("Silver", bars.transform).transform, Make("Gold", bars.transform).transform };
		AddChallengeSceneTools(scene);
	}

	/// <summary>The field's start points on both sides, the escape and end points, and the camera rig that follows the tractor.</summary>
	static void BuildTrackTorLevel()
	{
		var scene = ChallengeScene<TrackTorScene>("TrackTorScene", 2);
		Fill(scene, "TrackTorScene");
		scene.TrackTorPrefab = Resources.Load<GameObject>("Challenges/TrackTor");
		scene.TrackTorStartPositionsLeft = new[] { ChallengePoint("Left1", scene, -10f, 0f), ChallengePoint("Left2", scene, -10f, 10f) };
		scene.TrackTorStartPositionsRight = new[] { ChallengePoint("Right1", scene, 10f, 0f), ChallengePoint("Right2", scene, 10f, 10f) };
		scene.EscapePoint = ChallengePoint("EscapePoint", scene, 0f, 40f);
		scene.EndPosition = ChallengePoint("EndPosition", scene, 0f, 60f);
		var rig = Make("CameraRig", scene.transform);
		rig.AddComponent<Animator>();
		scene.SceneCamera = Make("SceneCamera", rig.transform).AddComponent<Camera>();
		scene.SceneCamera.gameObject.AddComponent<LookatTarget>();
		AddChallengeSceneTools(scene);
	}

	static Transform ChallengePoint(string name, Component scene, float x, float z)
	{
		var point = Make(name, scene.transform).transform;
		point.localPosition = new Vector3(x, 0f, z);
		return point;
	}
}
