using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToolTests
{
	[Fact]
	public void LayoutWrittenByTheEditorLoadsBackIntoTheSameBoard()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		CubeIndexer indexer = CubeIndexer.Get;
		Assert.All(indexer.CubeTypes, p => Assert.NotNull(p.Prefab));
		var editor = GameHost.Make("LevelEditor").AddComponent<EditorRace>();
		editor.Width = 4;
		editor.Height = 3;
		editor.Data = new RaceLevelData { GridSize = new Vector2(editor.Width, editor.Height), RaceLength = 220 };
		// The editor's cells hold the pieces laid on them; it writes them row by row as the indexer's ids.
		CubeGrid.Eaters = new List<CubeEater>();
		for (int i = 11; i >= 0; i--)
		{
			var eater = UnityEngine.Object.Instantiate(indexer.CubeEater).GetComponent<CubeEater>();
			eater.X = i % 4;
			eater.Y = i / 4;
			eater.Eaten = i % 3 == 0 ? null : indexer.CubeTypes[i % indexer.CubeTypes.Count].Prefab;
			CubeGrid.Eaters.Add(eater);
		}
		CubeGrid.Eaters.Sort();
		editor.Data.BlockList = CubeGrid.Eaters.ConvertAll(e => indexer.FindPair(e.Eaten));
		string json = JsonUtility.ToJson(editor.Data);
		Resources.Register(CubeIndexer.Folder + DataMaster.I.CurrentCampaign.GetLevelDataFolder() + "RaceLevel90", () => new TextAsset(json));

		indexer.LoadFromJSON(LevelScenes.RaceLevel, 90);
		var board = Assert.IsType<RaceLevelData>(Delegator.I.TryLoadLevelData());
		Assert.Equal(220, board.RaceLength);
		foreach (CubeEater e in CubeGrid.Eaters)
			Assert.Same(e.Eaten, board.BlockObjects[e.Y * 4 + e.X]);

		// A level with no layout leaves no board from the one before.
		indexer.LoadFromJSON(LevelScenes.RaceLevel, 91);
		Assert.Null(Delegator.I.TryLoadLevelData());

		// The shipped layouts name only pieces that the indexer knows.
		foreach (CampaignData.LevelDataPair stored in DataMaster.I.CurrentCampaign.StoredLevelData)
		{
			BaseLevelData shipped = stored.OverWriteData(typeof(RaceLevelData));
			List<GameObject> cells = shipped.LoadReferences();
			for (int i = 0; i < shipped.BlockList.Count; i++)
				Assert.True(shipped.BlockList[i] == "" || cells[i] != null, stored + ": unknown piece " + shipped.BlockList[i]);
		}
	}

	[Fact]
	public void DebugEndChallengeEndsTheRunningChallengeWithItsResult()
	{
		Challenge challenge;
		ChallengeModeTests.OpenPreScreen<ChalTrackTorTimed>(out challenge).TryStartRace();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLevel, 200));

		new GameObject("Debug").AddComponent<DebugEndChallenge>().EndCurrentChallenge();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult, 300));
	}

	[Fact]
	public void ScreenshotKeyWritesTheShownCarsPicture()
	{
		string dir = Launch.NewSaveFolder();
		Launch.ToMainMenu();
		var cam = GameHost.Make("ShotCamera").AddComponent<Camera>();
		cam.gameObject.tag = "MainCamera";
		var shot = GameHost.Make("Screenshot").AddComponent<Screenshot>();
		shot.CarsToShoot = new[] { GameHost.Panel("CarA", shot.gameObject), GameHost.Panel("CarB", shot.gameObject) };
		string was = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try
		{
			Launch.Frames(1);
			Input.SetKey("a", true);
			Launch.Frames(1);
			Input.SetKey("a", false);
		}
		finally { Directory.SetCurrentDirectory(was); }

		Assert.True(shot.CarsToShoot[0].activeSelf);
		string file = Assert.Single(Directory.GetFiles(dir, "GUI_Car_CarA_*.png"));
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
	}

	[Fact]
	public void SceneHeldScriptsRunTheirFramesWithoutException()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		Launch.Log.Clear();
		Material mat = new Material((Shader)null);
		Func<string, GameObject> shown = name =>
		{
			var go = GameHost.Make(name);
			go.AddComponent<MeshRenderer>().sharedMaterials = new[] { mat, mat };
			return go;
		};
		var cam = GameHost.Make("Camera").AddComponent<Camera>();
		cam.gameObject.tag = "MainCamera";
		var target = GameHost.Make("Target").transform;

		shown("Fader").AddComponent<AlphaFader>().MinAlpha = 0.2f;
		shown("Clouds").AddComponent<ParticleEmitter>().gameObject.AddComponent<CloudEmitter>().CloudMinHeight = -1f;
		var rotator = GameHost.Make("Rotator").AddComponent<ObjectRotator>();
		rotator.RotateY = 90f;
		shown("Scroll").AddComponent<UV_Scroll>().MaterialNumber = 1;
		shown("Sheet").AddComponent<SpriteSheetAnimator>();
		shown("Flicker").AddComponent<TextureAlphaFlicker>();
		shown("Wheel").AddComponent<RotationBasedUVScroll>().TargetTransform = target;
		var under = GameHost.Make("Ground").AddComponent<UvScrollUnderCamera>();
		under.CameraToFollow = cam;
		under.ScrollMaterial = mat;
		GameHost.Make("Billboard").AddComponent<LookAtObject>();
		GameHost.Make("Follow").AddComponent<SmoothFollow3>().target = target;
		GameHost.Make("FollowCam").AddComponent<BasicFollowCam>().PositionTarget = target;
		GameHost.Make("Tracker").AddComponent<X_Tracker>().ObjectToTrack = target;
		cam.gameObject.AddComponent<CameraForcedAspect>();
		cam.gameObject.AddComponent<MirrorCamera>();
		GameHost.Make("Explosion").AddComponent<RigidBodyExplosion>();
		shown("Effect").AddComponent<ShowEffect>();
		GameHost.Make("Wreck").AddComponent<CarExplossion>();
		GameHost.Make("Pool").AddComponent<ObjectPool>();
		GameHost.Make("Animated").AddComponent<AnimatorDelayedStart>();
		GameHost.Make("Offset").AddComponent<AnimationOffsetByYPos>().AnimationToControl = GameHost.Make("Anim").AddComponent<Animation>();
		shown("Level").AddComponent<ShaderLevelMaterial>();

		Func<string, GameObject> ui = name =>
		{
			var go = GameHost.Make(name);
			go.AddComponent<RectTransform>().sizeDelta = new Vector2(400f, 300f);
			return go;
		};
		var scroll = ui("List").AddComponent<ScrollRect>();
		scroll.content = ui("Content").GetComponent<RectTransform>();
		scroll.content.SetParent(scroll.transform, false);
		ui("Row").transform.SetParent(scroll.content, false);
		ui("Row").transform.SetParent(scroll.content, false);
		var snap = scroll.gameObject.AddComponent<ScrollSnap>();
		snap.CenteringCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.3f, 1f));
		ui("Grid").AddComponent<GridLayoutScaler>().ElementsInARow = 3;
		ui("Cells").AddComponent<ScalingGridLayout>().SetElementCount(4);
		var stack = ui("Stack");
		stack.AddComponent<VerticalLayoutGroup>();
		ui("Item").AddComponent<LayoutElement>().transform.SetParent(stack.transform, false);
		stack.AddComponent<ScaleWithLayoutGroup>();
		ui("Label").AddComponent<Text>().gameObject.AddComponent<UI_Gradient>();
		ui("Resize").AddComponent<OnRectTransformDimensionsChangedDelegate>();
		ui("Click").AddComponent<Button>().gameObject.AddComponent<OnClickAudioUI>();
		GameHost.Make("Debug").AddComponent<ObjectDebug>().gameObject.AddComponent<OnSetActiveTraceback>().gameObject.AddComponent<DrawMeshNormals>();
		GameHost.Make("Testi").AddComponent<TestiMokkula>();
		var dunsDebug = GameHost.Make("DunsfoldDebug").AddComponent<DunsfoldIngameDebug>();
		dunsDebug.MenuRoot = GameHost.Panel("DebugMenu", ui("DebugCanvas"));

		Launch.Frames(30);
		scroll.velocity = new Vector2(0f, 3000f);
		snap.OnBeginDrag();
		snap.OnEndDrag();
		Delegator.I.StartGameplay();
		dunsDebug.ToggleMenu();
		Assert.Equal(0f, Time.timeScale);
		dunsDebug.ToggleMenu();
		Launch.Frames(120);

		Assert.NotEqual(Quaternion.identity, rotator.transform.rotation);
		string thrown = string.Join("\n", Launch.Log.Where(l => l.StartsWith("Exception")));
		Assert.True(thrown == "", thrown);
	}
}
