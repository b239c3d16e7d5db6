using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

// The level tools and the debug tools: the cube editor's cell, kept by the first scene's CubeIndexer (added with the
// race parts); the debug end button of each challenge scene and the Dunsfold scene's debug menu; the race scene's
// car screenshot tool (key A); the lifecycle loggers on the loading panel and the race scene's root.
public static partial class GameHost
{
	/// <summary>The debug tools, as the developer finds them.</summary>
	public static class ToolParts
	{
		public static Button DebugEnd, DunsfoldMenu, DunsfoldPost;
		public static DunsfoldIngameDebug DunsfoldDebug;
		public static Screenshot Shot;
	}

	// Called at the end of each scene's builder (GameHost.[Part].cs), for the parts of this file and GameHost.Visuals.cs.
	static partial void AddChallengeSceneTools(SceneBase scene);
	static partial void AddRaceSceneTools(RaceScene race);
	static partial void AddMapTools(GameObject map);
	static partial void AddVisualParts(GameObject ui);
	static partial void AddChallengeSceneVisuals(SceneBase scene);
	static partial void AddRaceSceneVisuals(RaceScene race);
	static partial void AddMapVisuals(GameObject map);

	static partial void AddToolParts(GameObject ui)
	{
		Resources.Register("Tools/CubeEater", () => new GameObject("CubeEater", typeof(CubeEater)));
		if (CubeIndexer.Get)
			CubeIndexer.Get.CubeEater = Resources.Load<GameObject>("Tools/CubeEater");
		// Traces who shows and hides the loading screen.
		ui.GetComponentInChildren<LoadingScreen>().LoadingPanel.AddComponent<OnSetActiveTraceback>();
		AddVisualParts(ui);
	}

	/// <summary>Each challenge scene's debug end button; the Dunsfold scene's debug menu, which hides itself once it starts.</summary>
	static partial void AddChallengeSceneTools(SceneBase scene)
	{
		ToolParts.DebugEnd = Make("DebugEndChallenge", scene.transform).AddComponent<Button>();
		UnityEventTools.AddVoidPersistentListener(ToolParts.DebugEnd.onClick, ToolParts.DebugEnd.gameObject.AddComponent<DebugEndChallenge>().EndCurrentChallenge);
		if (scene is DunsfoldScene)
		{
			var debug = ToolParts.DunsfoldDebug = Make("DunsfoldIngameDebug", scene.transform).AddComponent<DunsfoldIngameDebug>();
			debug.MenuRoot = Panel("Menu", debug.gameObject);
			debug.Min = Make("Min", debug.MenuRoot.transform).AddComponent<Text>();
			debug.Sec = Make("Sec", debug.MenuRoot.transform).AddComponent<Text>();
			debug.MSec = Make("MSec", debug.MenuRoot.transform).AddComponent<Text>();
			ToolParts.DunsfoldMenu = Make("MenuButton", debug.transform).AddComponent<Button>();
			UnityEventTools.AddVoidPersistentListener(ToolParts.DunsfoldMenu.onClick, debug.ToggleMenu);
			foreach (float step in new[] { 1f, -1f })
			{
				UnityEventTools.AddFloatPersistentListener(Make("Seconds" + step, debug.MenuRoot.transform).AddComponent<Button>().onClick, debug.AddSeconds, step);
				UnityEventTools.AddFloatPersistentListener(Make("Minutes" + step, debug.MenuRoot.transform).AddComponent<Button>().onClick, debug.AddMinutes, step);
			}
			ToolParts.DunsfoldPost = Make("PostScore", debug.MenuRoot.transform).AddComponent<Button>();
			UnityEventTools.AddVoidPersistentListener(ToolParts.DunsfoldPost.onClick, debug.PostScore);
		}
		AddChallengeSceneVisuals(scene);
	}

	/// <summary>The car screenshot tool where the race's cars are (a blank of each car of the container, the first
	/// shown), shot through the scene's main camera; and the lifecycle logger on the scene's root.</summary>
	static partial void AddRaceSceneTools(RaceScene race)
	{
		race.gameObject.AddComponent<ObjectDebug>();
		var shot = ToolParts.Shot = Panel("Screenshot", race.CarRaceVisualsObject).AddComponent<Screenshot>();
		var cars = Delegator.I.TryGetCarContainer().Cars;
		shot.CarsToShoot = new GameObject[cars.Count];
		for (int i = 0; i < cars.Count; i++)
			shot.CarsToShoot[i] = Panel(cars[i].Data.ID, shot.gameObject);
		shot.gameObject.SetActive(true);
		AddRaceSceneVisuals(race);
	}

	/// <summary>The test buttons' object on the map, with the container's car data that its load test reads.</summary>
	static partial void AddMapTools(GameObject map)
	{
		Make("TestiMokkula", map.transform).AddComponent<TestiMokkula>().TestCarData = Delegator.I.TryGetCarContainer().Cars.ConvertAll(c => c.Data);
		AddMapVisuals(map);
	}
}
