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
	public void DunsfoldDebugMenuFreezesPlaySetsTheTimePostsAScoreAndTheDebugButtonEndsTheChallenge()
	{
		Challenge challenge;
		ChallengeModeTests.OpenPreScreen<ChalDunsBurnout>(out challenge).TryStartRace();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLevel, 200));

		// The developer turns the menu's object on (it hides itself when the scene starts) and opens the menu.
		GameHost.ToolParts.DunsfoldDebug.gameObject.SetActive(true);
		GameHost.ToolParts.DunsfoldMenu.onClick.Invoke();
		Assert.Equal(0f, Time.timeScale);
		GameHost.ToolParts.DunsfoldMenu.onClick.Invoke();
		Assert.Equal(1f, Time.timeScale);
		// Its time buttons count on from 30 s: a minute more shows 1 min 30 s.
		DunsfoldIngameDebug debug = GameHost.ToolParts.DunsfoldDebug;
		debug.MenuRoot.transform.Find("Minutes1").GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { "1", "30", "0" }, new[] { debug.Min.text, debug.Sec.text, debug.MSec.text });
		GameHost.ToolParts.DunsfoldPost.onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => Launch.Log.Exists(l => l.Contains("Connection OK @")), 300));

		GameHost.ToolParts.DebugEnd.onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult, 300));
		Assert.DoesNotContain(Launch.Log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void ScreenshotKeyWritesThePictureOfTheShownCarInTheRace()
	{
		string dir = Launch.NewSaveFolder();
		RaceJobTests.StartRace(RaceJobTests.OpenLevel(1));
		Screenshot shot = GameHost.ToolParts.Shot;
		string was = Directory.GetCurrentDirectory();
		Directory.SetCurrentDirectory(dir);
		try
		{
			Input.SetKey("a", true);
			Launch.Frames(1);
			Input.SetKey("a", false);
		}
		finally { Directory.SetCurrentDirectory(was); }

		Assert.Equal(new[] { true, false }, shot.CarsToShoot.Select(c => c.activeSelf));
		string file = Assert.Single(Directory.GetFiles(dir, "GUI_Car_" + shot.CarsToShoot[0].name + "_*.png"));
		Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
	}

	[Fact]
	public void TheScenesPartsRunThroughARaceAndTheMenusWithoutException()
	{
		PreScreenRace pre = RaceJobTests.OpenLevel(1);
		// The pause menu's volume shows in percent.
		var pause = UIHelper.I.GetComponentInChildren<GameUIPausePanel>(true);
		pause.VolumeSFXSlider.value = 0.5f;
		Assert.Equal("50", pause.VolumeSFXSlider.GetComponentInChildren<DynamicTextUI>(true).text);

		RaceJobTests.StartRace(pre);
		Launch.Frames(120);
		string thrown = string.Join("\n", Launch.Log.Where(l => l.StartsWith("Exception")));
		Assert.True(thrown == "", thrown);
	}
}
