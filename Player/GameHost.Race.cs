using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The campaign race: the map's level nodes, the race level scene, the parts of the first scene that a race
/// uses, and the prefabs of the orbs, cars and race panels (blank placeholders with the tags, colliders and
/// components the scripts look for).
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
		}
		Resources.Register("Race/Coin", () => Orb("Coin", 0));
		Resources.Register("Race/CubeHandler", BuildCubeHandler);
		Resources.Register("Race/FinishLine", () => new GameObject("FinishLine"));
		Resources.Register("Race/FinishLineBillboards", () => new GameObject("FinishLineBillboards"));
		Resources.Register("Race/PlayerCar", () => new GameObject("PlayerCar", typeof(PlayerCarVisuals)));
		Resources.Register("Race/RivalCar", () => new GameObject("RivalCar", typeof(RivalCarVisuals)));
		Resources.Register("Race/RivalCarrier", () =>
		{
			var go = new GameObject("RivalCarrier");
			go.AddComponent<RivalCarVisualsCarrier>().LisencePlatePoint = Make("LisencePlatePoint", go.transform).transform;
			return go;
		});
		Resources.Register("Race/Meters", () =>
		{
			var go = new GameObject("RaceMeters");
			var meters = go.AddComponent<MetersHandler>();
			meters.PositionText = Make("Position", go.transform).AddComponent<Text>();
			meters.DistanceText = Make("MovesLeft", go.transform).AddComponent<Text>();
			meters.GearText = Make("Gear", go.transform).AddComponent<Text>();
			return go;
		});
		Resources.Register("Race/PreScreenRace", BuildPreScreen);
		Resources.Register("Race/ResultPanel", BuildResultPanel);
		Resources.Register("Race/UnlockLevel", () => new GameObject("UnlockLevel", typeof(UnlockLevel)));
		Resources.Register("Race/UnlockLevelComplete", () => new GameObject("UnlockLevelComplete", typeof(UnlockLevelComplete)));
		SceneManager.RegisterScene(LevelScenes.RaceLevel.ToString(), BuildRaceScene);
	}

	/// <summary>An orb: its colour tag, a box to pick it by, a renderer and its CubeDestroyer.</summary>
	static GameObject Orb(string tag, int colourIndex)
	{
		var go = new GameObject("Orb" + tag) { tag = tag };
		go.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>();
		var cd = go.AddComponent<CubeDestroyer>();
		cd.ColorIndex = colourIndex;
		cd.IsCoin = tag == "Coin";
		cd.CanBeReplacedWithCoin = !cd.IsCoin;
		return go;
	}

	static GameObject BuildCubeHandler()
	{
		var go = new GameObject("CubeHandler");
		var handler = go.AddComponent<CubeHandler>();
		handler.LineObject = new[] { Make("Line", go.transform).AddComponent<LRenderer>(), Make("LongLine", go.transform).AddComponent<LRenderer>() };
		handler.BlockerObject = Make("Blocker", go.transform);
		return go;
	}

	static GameObject BuildPreScreen()
	{
		var go = new GameObject("PreScreenRace");
		var pre = Add<PreScreenRace>(go);
		pre.PreRacePanel = Make("PreRacePanel", go.transform);
		pre.RaceStartAnimator = Make("RaceStart", go.transform).AddComponent<Animator>();
		pre.GasCost = Make("GasCost", pre.PreRacePanel.transform).AddComponent<Text>();
		return go;
	}

	static GameObject BuildResultPanel()
	{
		var go = new GameObject("RaceResultPanel");
		var result = Add<ResultHandlerRace>(go, "RaceResultPanel");
		result.RestartButton = Make("RestartButton", go.transform);
		result.RestartButton.AddComponent<Button>();
		result.ResultText = Make("ResultText", go.transform).AddComponent<Text>();
		result.ReturnButton = Make("Text", Make("ReturnButton", go.transform).transform).AddComponent<Text>();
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
		return go;
	}

	/// <summary>What the first scene holds for races: the cube field's prefab, the particle camera, the index
	/// of the pieces that level data names, the pause buttons, and the popups and widget of what a race
	/// unlocks (on the map).</summary>
	static partial void AddRaceParts(GameObject ui)
	{
		var hack = Object.FindObjectOfType<GameDataHack>();
		hack.CubeLogicPrefab = Resources.Load<GameObject>("Race/CubeHandler");
		// The scripts look the particle camera up by this name, trailing space included.
		hack.ParticleCamera = Make("ParticleCamera ").AddComponent<Camera>();
		var indexer = Add<CubeIndexer>(Make("CubeIndexer"));
		foreach (string tag in new List<string>(OrbColours) { "Coin" })
			indexer.CubeTypes.Add(new CubeIndexer.ObjectPair { JsonId = tag, Prefab = Resources.Load<GameObject>(tag == "Coin" ? "Race/Coin" : "Race/Orb" + tag) });

		var unlocks = ui.GetComponentInChildren<UnlockManager>();
		if (!unlocks.UnlockRoot)
			unlocks.UnlockRoot = Make("Unlocks", ui.transform).AddComponent<RectTransform>();
		int onMap = 1 << (int)LevelScenes.MapScene;
		unlocks.UnlockTypes.Add(new UnlockManager.UnlockPairPrefab(typeof(PlayerData.LevelUnlock).FullName) { Prefab = Resources.Load<GameObject>("Race/UnlockLevel"), SceneMask = onMap });
		unlocks.UnlockTypes.Add(new UnlockManager.UnlockPairPrefab(typeof(PlayerData.StarsEarned).FullName) { Prefab = Resources.Load<GameObject>("Race/UnlockLevelComplete"), SceneMask = onMap });
		// The race panel's pause button and the pause panel's resume button.
		var gameUI = ui.GetComponentInChildren<GameUI>();
		Make("PauseButton", gameUI.RacePanel.transform).AddComponent<GameUIPauseButton>().gameObject.AddComponent<Button>();
		Make("ResumeButton", gameUI.GamePausedPanel.transform).AddComponent<GameUIPauseButton>().gameObject.AddComponent<Button>();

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

		var root = Make("RaceLevel");
		root.AddComponent<SceneCleanUp>();
		var visuals = Make("CarRaceVisuals", root.transform);
		Add<CarRaceVisuals>(visuals, "CarRaceVisuals").RivalCarrierPrefab = Resources.Load<GameObject>("Race/RivalCarrier");

		var race = Add<RaceScene>(root, "RaceScene");
		race.CarRaceVisualsObject = visuals;
		race.SceneCamera = camera.GetComponent<Camera>();
		race.FinishLinePrefab = Resources.Load<GameObject>("Race/FinishLine");
		race.FinishLineBillboardsPrefab = Resources.Load<GameObject>("Race/FinishLineBillboards");
		race.UI_HeightMatchingElementPrefabs = new[] { Resources.Load<GameObject>("Race/Meters") };
		race.UI_SceneLoadingScreenPanelPrefab = Resources.Load<GameObject>("Race/PreScreenRace");
		race.UI_SceneOverResultScreenPanelPrefab = Resources.Load<GameObject>("Race/ResultPanel");
		for (int i = 0; i < race.BasicCubes.Length; i++)
			race.BasicCubes[i].BasicCubePrefab = Resources.Load<GameObject>("Race/Orb" + OrbColours[i]);

		// The car container's fallback cars, for the race's player and rivals.
		CarContainer cars = Delegator.I.TryGetCarContainer();
		cars.FallbackPlayerPrefab = Resources.Load<GameObject>("Race/PlayerCar");
		cars.FallbackRivalPrefab = Resources.Load<GameObject>("Race/RivalCar");
	}
}
