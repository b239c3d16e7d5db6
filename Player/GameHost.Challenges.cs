using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;

// The challenges: the single player challenge asset, the map's challenge button, the browser, the result screen
// and each challenge type's card, how-to, pre-screen and rival list on the canvas, with their buttons; and the four
// special stage scenes with their parts, which a challenge and a campaign node load alike, and each one's campaign
// pre-screen and result panel.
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
			go.AddComponent<BoxCollider>().isTrigger = true;
			go.AddComponent<DunsRoad>();
			return go;
		});
		Resources.Register("Challenges/CarPreview", () => new GameObject("CarPreview"));
		Resources.Register("Challenges/TrackTor", () =>
		{
			var go = new GameObject("TrackTor");
			go.AddComponent<TrackTorVisuals>().SpeedAnimator = go.AddComponent<Animator>();
			return go;
		});
		for (int i = 0; i < 2; i++)
		{
			int c = i;
			Resources.Register("Challenges/Turnip" + OrbColours[c], () =>
			{
				var go = Orb(OrbColours[c], c + 1);
				go.name = "Turnip";
				go.GetComponent<CubeDestroyer>().stageScore = 1;
				return go;
			});
		}
		RegisterSpecialStageParts();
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
		UnityEventTools.AddBoolPersistentListener(ChallengeParts.MapButton.onClick, mapButton.OpenChallenges, Multiplayer);

		// The browser is awake in the scene, so that it has found its list, and closed until the player opens it.
		var browser = ChallengeParts.Browser = Add<ChallengeBrowser>(Make("ChallengeBrowser", ui.transform));
		var list = Make("List", browser.transform).AddComponent<ScrollRect>();
		list.content = Make("Content", list.transform).AddComponent<RectTransform>();
		helper.ChallengeBrowser = browser;
		SceneManager.sceneLoaded += closeChallengeBrowser;

		var result = ChallengeParts.ResultScreen = ChallengeFill(Add<ChallengeResultScreen>(Panel("ChallengeResultScreen", ui)));
		result.RewardLine = ChallengeRewardLine(result.transform);
		result.BestScoreLine = ChallengeRewardLine(result.transform);
		MakeButton("BrowserButton", result.transform, result.ReturnToBrowser);
		MakeButton("MapButton", result.transform, result.ReturnToMap);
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
			UnityEventTools.AddVoidPersistentListener(card.NormalButton.AddComponent<Button>().onClick, card.OnChallengeClicked);
			return card.gameObject;
		});
		var preScreen = ChallengeFill(Add<TPreScreen>(Panel(name + "PreScreen", ui)));
		preScreen.RaceStartAnimator = Make("RaceStart", preScreen.transform).AddComponent<Animator>();
		UnityEventTools.AddVoidPersistentListener(preScreen.StartButton.onClick, preScreen.TryStartRace);
		MakeButton("ContinueButton", preScreen.RaceStartAnimator.transform, preScreen.LoadChallenge);
		MakeButton("MapButton", preScreen.transform, preScreen.ReturnToMap);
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
		UnityEventTools.AddVoidPersistentListener(rivals.StartButton.onClick, rivals.LoadRace);
		MakeButton("MapButton", rivals.transform, rivals.ReturnToMap);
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

	/// <summary>
	/// The prefabs that the special stages hold: each one's campaign pre-screen and result panel, the boat's
	/// obstacles, the Dunsfold finish, coin and HUD, and the meter of heights and medals.
	/// </summary>
	static void RegisterSpecialStageParts()
	{
		Resources.Register("Challenges/PreScreenDunsfold", () => SpecialPreScreen<PreScreenDunsfoldAction>("PreScreenDunsfold"));
		Resources.Register("Challenges/PreScreenBoat", () => SpecialPreScreen<PreScreenBoat>("PreScreenBoat"));
		Resources.Register("Challenges/PreScreenRobin", () => SpecialPreScreen<PreScreenRobin>("PreScreenRobin"));
		Resources.Register("Challenges/PreScreenTrackTor", () => SpecialPreScreen<PreScreenTrackTor>("PreScreenTrackTor"));
		Resources.Register("Challenges/ResultDunsfold", () => SpecialResult<ResultHandlerDunsfold>("ResultDunsfold"));
		Resources.Register("Challenges/ResultBoat", () => SpecialResult<ResultHandlerBoat>("ResultBoat"));
		Resources.Register("Challenges/ResultRobin", () => SpecialResult<ResultHandlerRobin>("ResultRobin"));
		Resources.Register("Challenges/ResultTrackTor", () => SpecialResult<ResultHandlerTrackTor>("ResultTrackTor"));
		Resources.Register("Challenges/Effect", () => new GameObject("Effect", typeof(ParticleSystem)));
		Resources.Register("Challenges/Bouncer", () => StagePart<BoatObstacleBouncer>("Bouncer", Vector3.one * 2f, true).gameObject);
		Resources.Register("Challenges/WaterFiller", () => StagePart<BoatObstacleWFiller>("WaterFiller", Vector3.one * 2f, true).gameObject);
		Resources.Register("Challenges/BoatCoin", () => StagePart<BoatObstacleCoin>("BoatCoin", Vector3.one * 2f, true).gameObject);
		Resources.Register("Challenges/FinishLine", () => StagePart<GameOverTrigger>("FinishLine", new Vector3(40f, 40f, 2f), true).gameObject);
		Resources.Register("Challenges/Coin", () =>
		{
			var coin = new GameObject("Coin").AddComponent<CoinTrigger>();
			coin.PlayerTag = "Player";
			coin.OnCoinPickedParticles = Resources.Load<GameObject>("Challenges/Effect");
			StagePart<DelegateTrigger>("Trigger", Vector3.one * 2f, true).transform.SetParent(coin.transform, false);
			return coin.gameObject;
		});
		Resources.Register("Challenges/DunsfoldHUD", () =>
		{
			var go = new GameObject("DunsfoldHUD");
			ChallengeFill(go.AddComponent<UIDistance>());
			ChallengeFill(Add<UITimer>(go, "UITimer"));
			ChallengeFill(go.AddComponent<UIVelocity>());
			return go;
		});
		Resources.Register("Challenges/HeightMeter", () =>
		{
			var meter = ChallengeFill(new GameObject("HeightMeter").AddComponent<MeterRocketHeight>());
			meter.meterBar.gameObject.AddComponent<Image>();
			meter.DistanceBarImage.AddComponent<RectTransform>();
			meter.PlayerCarPositionImage = Make("Player", meter.transform).AddComponent<Image>();
			meter.RivalCarPostionImages = new[] { Make("Marker", meter.transform).AddComponent<Image>() };
			foreach (string id in new[] { "BOAT_PLAYER", "PERSONAL_BEST", "BRONZE", "SILVER", "GOLD" })
				meter.Icons.Add(new MeterRocketHeight.IconIndexer { IconID = id, IconPrefab = Make(id, meter.transform) });
			return meter.gameObject;
		});
	}

	/// <summary>A special stage's campaign pre-screen: its panel with the start and map buttons.</summary>
	static GameObject SpecialPreScreen<T>(string name) where T : GameUILoadingPanel
	{
		var pre = ChallengeFill(new GameObject(name).AddComponent<T>());
		pre.RaceStartAnimator = Make("RaceStart", pre.transform).AddComponent<Animator>();
		MakeButton("StartButton", pre.PreRacePanel.transform, pre.TryStartRace);
		Button map = MakeButton("MapButton", pre.PreRacePanel.transform, pre.ReturnToMap);
		// The rocket's campaign pre-screen hides its map button during the tutorial and shows the mission time.
		if (pre is PreScreenRobin robin)
		{
			robin.RobinMapButtonForTutorial = map.gameObject;
			Make("MissionTime", pre.PreRacePanel.transform).AddComponent<Text>().gameObject.AddComponent<PreMissionTimeDisplay>();
		}
		return pre.gameObject;
	}

	/// <summary>A special stage's result panel with its texts, and its return (to the map) and restart buttons.</summary>
	static GameObject SpecialResult<T>(string name) where T : ResultHandler
	{
		var go = new GameObject(name);
		var result = Add<T>(go, "RaceResultPanel");
		result.ReturnButton = Make("Text", MakeButton("ReturnButton", result.transform, result.Map).transform).AddComponent<Text>();
		result.RestartButton = MakeButton("RestartButton", result.transform, result.Restart).gameObject;
		result.RestartFuelCost = Make("Text", Make("FuelCost", result.RestartButton.transform).transform).AddComponent<Text>();
		ChallengeFill(result);
		return go;
	}

	/// <summary>A part of a stage with its box collider (a trigger, or solid) and script T.</summary>
	static T StagePart<T>(string name, Vector3 size, bool trigger, Transform parent = null) where T : Component
	{
		var go = Make(name, parent);
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go.AddComponent<T>();
	}

	/// <summary>How far below the cube field the stages' car, boat and road run, out of the way of the pointer's picks.</summary>
	const float Below = -10f;

	/// <summary>The scene's camera, the scene (cleaned up when the game changes scene), its pick types (prefix + colour), and its campaign pre-screen and result panel.</summary>
	static T ChallengeScene<T>(string name, int orbs, string panels, string prefix = "Race/Orb") where T : SceneBase
	{
		var camera = Make("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0.5f, -15f);
		camera.AddComponent<Camera>();
		var scene = Add<T>(Make(name));
		scene.gameObject.AddComponent<SceneCleanUp>();
		scene.BasicCubes = new CubeData[orbs];
		for (int i = 0; i < orbs; i++)
			scene.BasicCubes[i] = new CubeData { Weight = 1, BasicCubePrefab = Resources.Load<GameObject>(prefix + OrbColours[i]) };
		scene.UI_SceneLoadingScreenPanelPrefab = Resources.Load<GameObject>("Challenges/PreScreen" + panels);
		scene.UI_SceneOverResultScreenPanelPrefab = Resources.Load<GameObject>("Challenges/Result" + panels);
		return scene;
	}

	/// <summary>
	/// Burnout: the player's car on a road that the level spawner lays ahead of it, between bumpers and grass that
	/// slows it, its finish, coins, ghost and mode objects, the camera that the boxer flies at, and its HUD.
	/// </summary>
	static void BuildDunsfoldLevel()
	{
		var scene = ChallengeScene<DunsfoldScene>("DunsfoldScene", 3, "Dunsfold");
		var car = Make("PlayerCar", scene.transform);
		car.tag = "Player";
		car.transform.localPosition = new Vector3(0f, Below, 0f);
		car.AddComponent<Rigidbody>().useGravity = false;
		car.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
		scene.PlayerCar = Add<DunsCar>(car, "DunsCar");
		scene.PlayerCar.ControllerData = Resources.Load<CarControllerData>("Challenges/CarControllerData");
		CarContainer cars = Delegator.I.TryGetCarContainer();
		if (!cars.FallbackPreviewPrefab)
			cars.FallbackPreviewPrefab = Resources.Load<GameObject>("Challenges/CarPreview");
		Make("SceneCamera", car.transform).transform.localPosition = new Vector3(0f, 3f, -8f);
		scene.FinishLineObject = Resources.Load<GameObject>("Challenges/FinishLine");
		scene.UI_HeightMatchingElementPrefabs = new[] { Resources.Load<GameObject>("Challenges/DunsfoldHUD") };
		scene.ModeObjects.Add(ScriptableObject.CreateInstance<GMDunsRT>());
		scene.ModeObjects.Add(ScriptableObject.CreateInstance<GMDunsTB>());
		Add<FoulStartEvents>(Make("FoulStart", scene.transform)).EnableObjectsOnFoulStart.Add(Panel("FoulStartSign", scene.gameObject));
		Add<GhostCar>(Make("GhostCar", scene.transform));
		var boxer = Make("Boxer", scene.transform);
		boxer.transform.localPosition = new Vector3(-6f, Below + 2f, 30f);
		boxer.AddComponent<Rigidbody>().useGravity = false;
		var boxerMaster = boxer.AddComponent<BoxerMaster>();
		boxerMaster.ForwardDirection = Vector3.forward;
		boxerMaster.SpawnTheseOnCollision = new[] { Resources.Load<GameObject>("Challenges/Effect") };
		foreach (int side in new[] { -1, 1 })
		{
			StagePart<DunsBumper>("Bumper", new Vector3(1f, 2f, 4000f), false, scene.transform).transform.localPosition = new Vector3(side * 9f, Below, 0f);
			// The grass makes its dust when it wakes, so it wakes once its dust is set.
			var grass = Panel("Grass", scene.gameObject);
			grass.transform.localPosition = new Vector3(side * 7f, Below, 0f);
			var grassBox = grass.AddComponent<BoxCollider>();
			grassBox.size = new Vector3(3f, 4f, 4000f);
			grassBox.isTrigger = true;
			grass.AddComponent<DunsfoldSlowdownTrigger>().ParticleSystemPrefab = Resources.Load<ParticleSystem>("Challenges/Effect");
			grass.SetActive(true);
		}
		var coins = Add<DunsfoldCoinSpawner>(Make("CoinSpawner", scene.transform));
		coins.FollowTarget = scene.PlayerCar;
		coins.CoinPrefab = Resources.Load<CoinTrigger>("Challenges/Coin");
		coins.SpawnPivots = new List<Vector3> { new Vector3(-2f, Below, 60f), new Vector3(2f, Below, 60f) };

		var road = ScriptableObject.CreateInstance<RaceLevelBlock>();
		road.Objects = new RaceLevelBlock.ObjectData { Prefab = Resources.Load<GameObject>("Challenges/RoadPiece"), LocScale = new Vector3(12f, 1f, 40f) };
		var design = ScriptableObject.CreateInstance<RaceLevelDesign>();
		design.Start = design.End = road;
		design.Blocks.Add(road);
		var spawner = Add<LevelSpawner>(Make("LevelSpawner", scene.transform));
		spawner.ForwardDirection = Vector3.forward;
		spawner.DefaultDesign = design;
		spawner.BlockRoot = Make("Road", spawner.transform);
		spawner.SpawnHeight = Below - 1f;
		AddChallengeSceneTools(scene);
	}

	/// <summary>The boat between its side bouncers, its obstacle manager with the obstacles, and its distance, water and medal meters.</summary>
	static void BuildBoatLevel()
	{
		var scene = ChallengeScene<BoatScene>("BoatScene", 3, "Boat");
		Fill(scene, "BoatScene");
		var boat = Make("Toybota", scene.transform);
		boat.transform.localPosition = new Vector3(0f, Below, 0f);
		boat.AddComponent<Rigidbody>().useGravity = false;
		boat.AddComponent<BoxCollider>().size = new Vector3(2f, 1f, 4f);
		boat.AddComponent<Toybota>();
		var obstacles = Add<BoatObstManager>(Make("Obstacles", scene.transform));
		obstacles.Prefabs = new List<BoatObstacle> { Resources.Load<BoatObstacle>("Challenges/Bouncer"), Resources.Load<BoatObstacle>("Challenges/WaterFiller") };
		obstacles.CoinPrefab = Resources.Load<BoatObstacle>("Challenges/BoatCoin");
		scene.LeftBounds = StagePart<BoatSideBouncer>("LeftBounds", new Vector3(1f, 4f, 40f), false, scene.transform).gameObject;
		scene.RightBounds = StagePart<BoatSideBouncer>("RightBounds", new Vector3(1f, 4f, 40f), false, scene.transform).gameObject;
		scene.TurnTimePerCube = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(10f, 1f));
		scene.UI_HeightMatchingElementPrefabs = new[] { Resources.Load<GameObject>("Challenges/Distance"), Resources.Load<GameObject>("Challenges/WaterFill"), Resources.Load<GameObject>("Challenges/HeightMeter") };
		AddChallengeSceneTools(scene);
	}

	/// <summary>The rocket whose thruster the picks fire, the scene handler that takes the picks, and the height bars and meter.</summary>
	static void BuildRobinLevel()
	{
		var scene = ChallengeScene<RobinScene>("RobinScene", 3, "Robin");
		Fill(scene, "RobinScene");
		// The rocket stands on its launch pad behind the cube field, so that the pointer's picks reach the orbs.
		var rocket = Make("Rocket");
		rocket.transform.position = new Vector3(0f, 0f, 30f);
		rocket.AddComponent<BoxCollider>();
		var stuff = rocket.AddComponent<RocketStuff>();
		stuff.MainThruster = rocket.AddComponent<Rigidbody>();
		var pad = Make("LaunchPad", scene.transform);
		pad.transform.position = new Vector3(0f, -1f, 30f);
		pad.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
		scene.Rocket = rocket.transform;
		Add<Scenehandler>(Make("Scenehandler", scene.transform)).rocker = rocket;
		var bars = Add<RobinHeightBars>(Make("HeightBars", scene.transform));
		bars.ObjectToTrack = scene.Rocket;
		bars.MedalBars = new[] { Make("Bronze", bars.transform).transform, Make("Silver", bars.transform).transform, Make("Gold", bars.transform).transform };
		scene.UI_HeightMatchingElementPrefabs = new[] { Resources.Load<GameObject>("Challenges/HeightMeter") };
		AddChallengeSceneTools(scene);
	}

	/// <summary>The turnips, the field's start points on both sides, the escape and end points, and the camera rig that follows the tractor.</summary>
	static void BuildTrackTorLevel()
	{
		var scene = ChallengeScene<TrackTorScene>("TrackTorScene", 2, "TrackTor", "Challenges/Turnip");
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
