using System.Collections.Generic;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The campaign race: the map's level nodes, the race level scene, the parts of the first scene that a race
/// uses, and the prefabs of the orbs and special pieces, cars, traffic, tricks, objectives and race panels (blank
/// placeholders with the tags, colliders and components the scripts look for).
/// </summary>
public static partial class GameHost
{
	/// <summary>The orb colours (their tags), in the order of the race scene's BasicCubes.</summary>
	public static readonly string[] OrbColours = { "Red", "Blue", "Green", "Yellow" };

	static partial void RegisterRaceScenes()
	{
		for (int i = 0; i < OrbColours.Length; i++)
		{
			int c = i;
			Resources.Register("Race/Orb" + OrbColours[c], () => Orb(OrbColours[c], c + 1));
			Resources.Register("Race/Gear" + OrbColours[c], () => Orb(OrbColours[c], c + 1, p => p.GearShift = 1));
			Resources.Register("Race/Bonus" + OrbColours[c], () => Orb(OrbColours[c], c + 1, p => { p.multi = 1; p.IsSpecial = true; }));
		}
		Resources.Register("Race/Coin", () => Orb("Coin", 0));
		Resources.Register("Race/Overtake", () => Orb("stig", 0, p => p.IsTakeover = true));
		Resources.Register("Race/Bomb", () => Orb("Bomb", 0, p => p.gameObject.AddComponent<CubeBomb>().BombType = BombTypes.LR));
		// A hazard: a piece that a pick beside it clears, and the thing on the road that goes with it.
		Resources.Register("Race/Hazards/RoadWorks", () => Orb("Untagged", 0, p => { p.MyHP = 1; p.HazardVisual = p.GetComponent<MeshRenderer>(); }));
		Resources.Register("Race/Hazards/RoadWorksVisual", () => new GameObject("RoadWorks", typeof(CarRaceHazardVisual)));
		Resources.Register("Race/Enemy", () => new GameObject("Enemy", typeof(Enemy)));
		Resources.Register("Race/TrickButtons", BuildTrickButtons);
		Resources.Register("Race/ObjectiveInRace", () => ObjectiveElement<ObjectiveElementPreScreen>().gameObject);
		Resources.Register("Race/ObjectiveInResult", () => ObjectiveElement<ObjectiveElementResultScreen>().gameObject);
		// What the tricks throw at a rival, and the splash where they hit.
		Resources.Register("Race/TrickSplash", () => new GameObject("TrickSplash"));
		Resources.Register("Race/TrickThrown", () =>
		{
			var go = Thrown("TrickThrown");
			var hit = go.AddComponent<CheapTrickColliderDetector>();
			hit.SpawnTheseOnCollision = new[] { Resources.Load<GameObject>("Race/TrickSplash") };
			hit.DestroySelfOnCollision = true;
			return go;
		});
		Resources.Register("Race/TrickDropped", () =>
		{
			var go = Thrown("TrickDropped");
			go.AddComponent<DirtyTrickSpawnOnCollision>().effect = Resources.Load<GameObject>("Race/TrickSplash");
			return go;
		});
		Resources.Register("Race/CubeHandler", BuildCubeHandler);
		Resources.Register("Race/FinishLine", () =>
		{
			var effects = new GameObject("FinishLine").AddComponent<RaceEndBillboardEffects>();
			effects.BillboardParticleObject = Make("BillboardParticles", effects.transform);
			effects.RoadSideParticles = new GameObject("RoadSideParticles");
			effects.RoadSideParticleCount = 4;
			return effects.gameObject;
		});
		Resources.Register("Race/FinishLineBillboards", () =>
		{
			var goal = new GameObject("FinishLineBillboards").AddComponent<CarRaceGoalVisual>();
			goal.SweetSpot = Make("SweetSpot", goal.transform).transform;
			return goal.gameObject;
		});
		Resources.Register("Race/PlayerCar", () =>
		{
			var go = new GameObject("PlayerCar", typeof(PlayerCarVisuals));
			go.AddComponent<BonnetVisuals>().MyMeshRenderer = go.AddComponent<MeshRenderer>();
			return go;
		});
		Resources.Register("Race/RivalCar", () => new GameObject("RivalCar", typeof(RivalCarVisuals)));
		Resources.Register("Race/RivalCarrier", () =>
		{
			var go = new GameObject("RivalCarrier");
			go.AddComponent<BoxCollider>();
			var carrier = go.AddComponent<RivalCarVisualsCarrier>();
			carrier.LisencePlatePoint = Make("LisencePlatePoint", go.transform).transform;
			Make("Plate", carrier.LisencePlatePoint).AddComponent<Text>().gameObject.AddComponent<RivalCarVisualPlate>();
			carrier.DriverNameText = Make("DriverName", go.transform).AddComponent<Text>();
			carrier.BlockerIndicatorObject = Make("Blocker", go.transform);
			return go;
		});
		Resources.Register("Race/Meters", () =>
		{
			var go = new GameObject("RaceMeters");
			var meters = go.AddComponent<MetersHandler>();
			meters.PositionText = Make("Position", go.transform).AddComponent<Text>();
			meters.DistanceText = Make("MovesLeft", go.transform).AddComponent<Text>();
			meters.GearText = Make("Gear", go.transform).AddComponent<Text>();
			// The gear's dial and the colours' dials, the gear's display, the distance bars.
			for (int i = 0; i <= OrbColours.Length; i++)
			{
				var dial = Make("Dial" + i, go.transform).AddComponent<MeterAnalogue>();
				dial.meterNumber = i;
				dial.meterValuesAngleStart = -120f;
				dial.meterValuesAngleEnd = 120f;
				dial.meterNeedle = Make("Needle", dial.transform).AddComponent<RectTransform>();
				dial.meterFill = MeterImage("Fill", dial.transform);
				dial.meterFillPreview = MeterImage("Preview", dial.transform);
				dial.meterDecreasePreview = MeterImage("Decrease", dial.transform);
			}
			var lcd = Make("GearDisplay", go.transform).AddComponent<MeterLcd>();
			lcd.meterGearDisplay = Make("Digits", lcd.transform).AddComponent<RectTransform>();
			lcd.meterGearDisplay.gameObject.AddComponent<Text>();
			meters.DistanceBarMeter = Make("DistanceBar", go.transform).AddComponent<MeterAnalogueHorizontal>();
			meters.DistanceBarMeter.meterBar = MeterImage("Bar", meters.DistanceBarMeter.transform);
			var toGo = Make("DistanceToGo", go.transform).AddComponent<MeterDistanceToGo>();
			toGo.meterBar = MeterImage("Bar", toGo.transform);
			toGo.DistanceBarImage = toGo.meterBar.gameObject;
			toGo.PlayerCarPositionImage = Make("Player", toGo.transform).AddComponent<Image>();
			toGo.RivalCarPostionImages = new[] { Make("Rival", toGo.transform).AddComponent<Image>() };
			return go;
		});
		Resources.Register("Race/PreScreenRace", BuildPreScreen);
		Resources.Register("Race/ResultPanel", BuildResultPanel);
		Resources.Register("Race/UnlockLevel", () => new GameObject("UnlockLevel", typeof(UnlockLevel)));
		Resources.Register("Race/UnlockLevelComplete", () => new GameObject("UnlockLevelComplete", typeof(UnlockLevelComplete)));
		SceneManager.RegisterScene(LevelScenes.RaceLevel.ToString(), BuildRaceScene);
	}

	/// <summary>An orb: its colour tag, a box to pick it by (in a child of its colour, which its CubeDestroyer
	/// removes as it pops), a renderer and its CubeDestroyer, with what makes it a special piece set.</summary>
	static GameObject Orb(string tag, int colourIndex, System.Action<CubeDestroyer> special = null)
	{
		var go = new GameObject("Orb" + tag) { tag = tag };
		var box = Make("Collider", go.transform);
		box.tag = tag;
		box.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>();
		var cd = go.AddComponent<CubeDestroyer>();
		cd.myColliders = new[] { box };
		cd.ColorIndex = colourIndex;
		cd.IsCoin = tag == "Coin";
		cd.CanBeReplacedWithCoin = colourIndex > 0;
		if (special != null)
			special(cd);
		return go;
	}

	/// <summary>A meter's filled image.</summary>
	static RectTransform MeterImage(string name, Transform parent)
	{
		var rect = Make(name, parent).AddComponent<RectTransform>();
		rect.gameObject.AddComponent<Image>();
		return rect;
	}

	/// <summary>What a trick throws: it falls onto the rival's car.</summary>
	static GameObject Thrown(string name)
	{
		var go = new GameObject(name);
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>();
		return go;
	}

	/// <summary>The race's trick buttons: one for each loadout slot, with its icon and count.</summary>
	static GameObject BuildTrickButtons()
	{
		var handler = new GameObject("TrickButtons").AddComponent<TrickButtonHandler>();
		handler.Parent = handler.transform;
		for (int i = 0; i < 3; i++)
		{
			var go = Make("TrickButton" + i, handler.transform);
			go.AddComponent<Button>();
			var button = go.AddComponent<CheapTrickButton>();
			button.Img = go.AddComponent<Image>();
			button.Amount = Make("Amount", go.transform).AddComponent<Text>();
			handler.TrickButtons.Add(button);
		}
		return handler.gameObject;
	}

	static GameObject BuildCubeHandler()
	{
		var go = new GameObject("CubeHandler");
		var handler = go.AddComponent<CubeHandler>();
		handler.LineObject = new[] { Make("Line", go.transform).AddComponent<LRenderer>(), Make("LongLine", go.transform).AddComponent<LRenderer>() };
		handler.BlockerObject = Make("Blocker", go.transform);
		handler.TG_CoinPrefab = Resources.Load<GameObject>("Race/Coin");
		return go;
	}

	/// <summary>A level's pre-screen: its fuel cost, start, map and garage buttons.</summary>
	static GameObject BuildPreScreen()
	{
		var go = new GameObject("PreScreenRace");
		var pre = Add<PreScreenRace>(go);
		pre.PreRacePanel = Make("PreRacePanel", go.transform);
		pre.RaceStartAnimator = Make("RaceStart", go.transform).AddComponent<Animator>();
		pre.GasCost = Make("GasCost", pre.PreRacePanel.transform).AddComponent<Text>();
		MakeButton("StartButton", pre.PreRacePanel.transform, pre.TryStartRace);
		pre.MapButton = MakeButton("MapButton", pre.PreRacePanel.transform, pre.ReturnToMap).gameObject;
		MakeButton("GarageButton", pre.PreRacePanel.transform, pre.GoToGarage);
		return go;
	}

	static GameObject BuildResultPanel()
	{
		var go = new GameObject("RaceResultPanel");
		var result = Add<ResultHandlerRace>(go, "RaceResultPanel");
		result.RestartButton = MakeButton("RestartButton", go.transform, result.Restart).gameObject;
		result.ResultText = Make("ResultText", go.transform).AddComponent<Text>();
		result.ReturnButton = Make("Text", MakeButton("ReturnButton", go.transform, result.Map).transform).AddComponent<Text>();
		result.GearsEarned = Make("GearsEarned", go.transform).AddComponent<Text>();
		result.CoinsEarned = Make("CoinsEarned", go.transform).AddComponent<Text>();
		result.CheapTrickBonus = Make("TrickBonus", go.transform).AddComponent<Text>();
		result.GearRewardRect = Make("GearReward", go.transform).AddComponent<RectTransform>();
		result.CoinRewardRect = Make("CoinReward", go.transform).AddComponent<RectTransform>();
		result.TrickTransform = Make("TrickReward", go.transform).AddComponent<RectTransform>();
		result.BasicObjectiveComplete = Make("ObjectiveComplete", go.transform);
		result.BasicObjectiveFailure = Make("ObjectiveFailure", go.transform);
		result.Reached3rdYes = Make("Reached3rdYes", go.transform);
		result.Reached3rdNo = Make("Reached3rdNo", go.transform);
		result.Medals = new[] { Make("Medal1", go.transform), Make("Medal2", go.transform), Make("Medal3", go.transform) };
		var objectives = go.AddComponent<ObjectiveResultScreen>();
		objectives.StarsRoot = Make("Stars", go.transform);
		objectives.ObjectiveRoot = Make("Objectives", go.transform);
		objectives.ElementPrefab = Resources.Load<ObjectiveElementResultScreen>("Race/ObjectiveInResult");
		Make("PersonalRecord", go.transform).AddComponent<Text>().gameObject.AddComponent<PersonalRecordDisplay>();
		return go;
	}

	/// <summary>An objective's line: its icon, text and done and failed marks.</summary>
	static T ObjectiveElement<T>() where T : ObjectiveElementBase
	{
		var element = new GameObject(typeof(T).Name).AddComponent<T>();
		element.ObjectiveSprite = element.gameObject.AddComponent<Image>();
		element.ObjectiveText = Make("Text", element.transform).AddComponent<Text>();
		element.CompletedObject = Make("Completed", element.transform);
		element.FailureObject = Make("Failed", element.transform);
		return element;
	}


	/// <summary>What the first scene holds for races: the cube field's prefab, the particle camera, the index
	/// of the pieces that level data names, the race panel's mission time, the race-over panel, the failure
	/// tip, the pause buttons, and the popups and widget of what a race unlocks (on the map).</summary>
	static partial void AddRaceParts(GameObject ui)
	{
		var hack = Object.FindObjectOfType<GameDataHack>();
		hack.CubeLogicPrefab = Resources.Load<GameObject>("Race/CubeHandler");
		// The scripts look the particle camera up by this name, trailing space included.
		hack.ParticleCamera = Make("ParticleCamera ").AddComponent<Camera>();
		var indexer = Add<CubeIndexer>(Make("CubeIndexer"));
		var pieces = new List<string> { "Coin", "Bomb", "Overtake" };
		foreach (string colour in OrbColours)
			pieces.AddRange(new[] { "Orb" + colour, "Gear" + colour, "Bonus" + colour });
		foreach (string piece in pieces)
			indexer.CubeTypes.Add(new CubeIndexer.ObjectPair { JsonId = piece.Replace("Orb", ""), Prefab = Resources.Load<GameObject>("Race/" + piece) });

		var unlocks = ui.GetComponentInChildren<UnlockManager>();
		if (!unlocks.UnlockRoot)
			unlocks.UnlockRoot = Make("Unlocks", ui.transform).AddComponent<RectTransform>();
		int onMap = 1 << (int)LevelScenes.MapScene;
		unlocks.UnlockTypes.Add(new UnlockManager.UnlockPairPrefab(typeof(PlayerData.LevelUnlock).FullName) { Prefab = Resources.Load<GameObject>("Race/UnlockLevel"), SceneMask = onMap });
		unlocks.UnlockTypes.Add(new UnlockManager.UnlockPairPrefab(typeof(PlayerData.StarsEarned).FullName) { Prefab = Resources.Load<GameObject>("Race/UnlockLevelComplete"), SceneMask = onMap });
		AddUnlockWindows(unlocks);
		// The race panel's pause button and the pause panel's resume button.
		var gameUI = ui.GetComponentInChildren<GameUI>();
		Add<GameUIMissionTime>(gameUI.RacePanel).MissionTimeText = Make("MissionTime", gameUI.RacePanel.transform).AddComponent<Text>();
		// The race-over panel, with its restart, and the failure tip that a result can show.
		var over = Add<GameUIRaceOverPanel>(gameUI.GameOverPanel);
		over.RestartButton = MakeButton("RestartButton", gameUI.GameOverPanel.transform, gameUI.Restart).gameObject;
		over.MoreFuelInfo = Make("MoreFuelInfo", gameUI.GameOverPanel.transform);
		over.RewardImages = new[] { Make("Reward1", over.transform), Make("Reward2", over.transform), Make("Reward3", over.transform) };
		var tip = Panel("FailureTip", ui).AddComponent<FailureTip>();
		tip.FailureText = Make("Text", tip.transform).AddComponent<Text>();
		ui.GetComponent<UIHelper>().FailureTips = new[] { tip };
		foreach (GameObject panel in new[] { gameUI.RacePanel, gameUI.GamePausedPanel })
		{
			var pause = Make(panel == gameUI.RacePanel ? "PauseButton" : "ResumeButton", panel.transform).AddComponent<GameUIPauseButton>();
			UnityEventTools.AddBoolPersistentListener(pause.gameObject.AddComponent<Button>().onClick, pause.SetPause, panel == gameUI.RacePanel);
		}

		var next = Add<NextUnlockHandler>(Make("NextUnlock", ui.transform));
		next.WidgetRoot = Make("Widget", next.transform);
		next.AllUnlocksEarnedRoot = Make("AllEarned", next.transform);
		next.StarTarget = Make("StarTarget", next.WidgetRoot.transform);
	}

	/// <summary>The map's level nodes, one for each node of the map's campaign, each with its button; the
	/// first is the start node.</summary>
	static partial void AddMapParts(GameObject map)
	{
		var nodes = new Dictionary<int, LevelNode>();
		foreach (NodeData data in map.GetComponent<LevelNodeHandler>().Campaigns[0].Data.Nodes)
		{
			var go = Make("LevelNode" + data.LevelNumber, map.transform);
			var node = go.AddComponent<LevelNode>();
			node.Data = data;
			node.StartNode = nodes.Count == 0;
			node.button = Make("Button", go.transform);
			node.button.AddComponent<Button>();
			nodes[data.LevelNumber] = node;
		}
		foreach (LevelNode node in nodes.Values)
			foreach (int level in node.Data.UnlockLevels)
				node.UnlockLevels.Add(nodes[level]);
	}

	static void BuildRaceScene()
	{
		// The camera looks at the cube field from in front of it, as the orbs are picked through it.
		var camera = Make("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0.5f, -15f);
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraShaker>();
		Make("BonnetSpawnPoint", camera.transform).AddComponent<BonnetSpawnPoint>();

		var root = Make("RaceLevel");
		root.AddComponent<SceneCleanUp>();
		// The road with its cars lies below the cube field, out of the rays that pick the orbs.
		var visuals = Make("CarRaceVisuals", root.transform);
		visuals.transform.localPosition = new Vector3(0f, -10f, 0f);
		var carVisuals = Add<CarRaceVisuals>(visuals, "CarRaceVisuals");
		carVisuals.RivalCarrierPrefab = Resources.Load<GameObject>("Race/RivalCarrier");
		// Traffic comes down the road from ahead; hazards come in from ahead, hang there and leave behind.
		carVisuals.Enemies[0].EnemyPrefabs = new[] { Resources.Load<GameObject>("Race/Enemy") };
		carVisuals.Enemies[0].StartPosition = Make("TrafficStart", visuals.transform).transform;
		carVisuals.Enemies[0].StartPosition.localPosition = new Vector3(30f, 0f, 2f);
		carVisuals.HazardsVisualSpawnPoint = Make("HazardSpawn", visuals.transform).transform;
		carVisuals.HazardsVisualHangPoint = Make("HazardHang", visuals.transform).transform;
		carVisuals.HazardsVisualEscapePoint = Make("HazardEscape", visuals.transform).transform;
		carVisuals.CarMovementIndicator = Make("MoveArrow", visuals.transform).transform;
		carVisuals.CarMovementIndicatorRenderer = carVisuals.CarMovementIndicator.gameObject.AddComponent<MeshRenderer>();
		var arrow = Make("NoMoveArrow", visuals.transform).AddComponent<CarRaceArrowHelper>();
		arrow.MyRenderer = arrow.gameObject.AddComponent<MeshRenderer>();
		arrow.MyAnimation = arrow.gameObject.AddComponent<Animation>();
		arrow.MyTransform = arrow.transform;
		var objectives = Add<ObjectiveAnchorUI>(Make("Objectives", root.transform), "ObjectiveAnchorUI");
		objectives.ObjectiveUI = objectives.gameObject.AddComponent<ObjectiveUIBase>();
		objectives.ObjectiveUI.ElementPrefab = Resources.Load<ObjectiveElementPreScreen>("Race/ObjectiveInRace");
		root.AddComponent<GameModeObjective>();

		var race = Add<RaceScene>(root, "RaceScene");
		race.CarRaceVisualsObject = visuals;
		race.SceneCamera = camera.GetComponent<Camera>();
		race.FinishLinePrefab = Resources.Load<GameObject>("Race/FinishLine");
		race.FinishLineBillboardsPrefab = Resources.Load<GameObject>("Race/FinishLineBillboards");
		race.UI_HeightMatchingElementPrefabs = new[] { Resources.Load<GameObject>("Race/Meters"), Resources.Load<GameObject>("Race/TrickButtons") };
		race.UI_SceneLoadingScreenPanelPrefab = Resources.Load<GameObject>("Race/PreScreenRace");
		race.UI_SceneOverResultScreenPanelPrefab = Resources.Load<GameObject>("Race/ResultPanel");
		for (int i = 0; i < race.BasicCubes.Length; i++)
			race.BasicCubes[i].BasicCubePrefab = Resources.Load<GameObject>("Race/Orb" + OrbColours[i]);
		race.GearShiftPrefabs = System.Array.ConvertAll(OrbColours, c => Resources.Load<GameObject>("Race/Gear" + c));
		race.BonusCubePrefabs = System.Array.ConvertAll(OrbColours, c => Resources.Load<GameObject>("Race/Bonus" + c));
		race.OvertakeCubePrefabs = new[] { Resources.Load<GameObject>("Race/Overtake") };

		// The tricks' effects: the first throws, the second drops; then the rival is set back.
		List<TrickVisual> tricks = Delegator.I.TryGetTrickVisuals().Tricks;
		for (int i = 0; i < tricks.Count; i++)
			if (tricks[i].Steps.Count == 0)
			{
				var step = ScriptableObject.CreateInstance<SO_TrickEffect>();
				step.Effect = Resources.Load<GameObject>(i == 0 ? "Race/TrickThrown" : "Race/TrickDropped");
				tricks[i].Steps.Add(step);
				tricks[i].Steps.Add(ScriptableObject.CreateInstance<SO_TrickSetBack>());
			}

		// The car container's fallback cars, for the race's player and rivals.
		CarContainer cars = Delegator.I.TryGetCarContainer();
		cars.FallbackPlayerPrefab = Resources.Load<GameObject>("Race/PlayerCar");
		cars.FallbackRivalPrefab = Resources.Load<GameObject>("Race/RivalCar");
		AddRaceSceneTools(race);
	}
}
