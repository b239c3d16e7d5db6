using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A campaign race, from the map's level node through the orb board to the result.</summary>
public class RaceJobTests
{
	/// <summary>Boots to the map and presses the level's node; returns its pre-screen once it is up.</summary>
	internal static PreScreenRace OpenLevel(int level)
	{
		return OpenLevel<PreScreenRace>(level);
	}

	internal static T OpenLevel<T>(int level) where T : GameUILoadingPanel
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		if (level > 1)
		{
			// A player who has won the first two levels (and has the level asked for open): the map shows their nodes open from the next launch.
			DataMaster.I.UnlockLevel(3);
			DataMaster.I.UnlockLevel(level);
			DataMaster.I.SavePlayer();
			Launch.Frames(1);
			Launch.ToMainMenu();
		}
		LevelNodeHandler.I.Nodes.Find(n => n.Data.LevelNumber == level).button.GetComponent<Button>().onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLoad && !DataMaster.I.IsLoading && Object.FindObjectOfType<T>(), 2000));
		return Object.FindObjectOfType<T>();
	}

	/// <summary>The player presses the button of that name showing under root.</summary>
	internal static void Press(Component root, string name)
	{
		root.GetComponentsInChildren<Button>().First(b => b.name == name).onClick.Invoke();
	}

	/// <summary>Presses the pre-screen's start and waits until the orbs can be picked.</summary>
	internal static void StartRace(PreScreenRace pre)
	{
		Press(pre, "StartButton");
		Assert.True(GameHost.RunUntil(() => CloseTutorialBubbles() && Game.I.gogo && Game.I.playerCanPick && Settled(), 2000));
	}

	/// <summary>Level 1 teaches the game: the player closes its bubbles as they come.</summary>
	internal static bool CloseTutorialBubbles()
	{
		TutorialPanel bubble = Object.FindObjectOfType<TutorialPanel>();
		if (TutorialManager.I.TutorialIsBlocking && bubble)
			Press(bubble, "CloseButton");
		return true;
	}

	/// <summary>The orbs resting on the board (not popping, not off it).</summary>
	internal static List<GameObject> Board()
	{
		return CubeHandler.inst.GetComponentsInChildren<CubeDestroyer>().Select(c => c.gameObject)
			.Where(o => o.transform.localScale.x > 0.99f && Mathf.Abs(o.transform.position.x) < 4f && o.transform.position.y < 3f).ToList();
	}

	/// <summary>True once the board is full and nothing moves on it.</summary>
	static bool Settled()
	{
		List<Vector3> before = Board().Select(o => o.transform.position).ToList();
		Launch.Frames(5);
		return before.Count == 35 && before.SequenceEqual(Board().Select(o => o.transform.position));
	}

	/// <summary>The moves left that the race's meters show.</summary>
	internal static string MovesLeft()
	{
		return MetersHandler.I.DistanceText.text;
	}

	/// <summary>The longest chain of one colour (up to max orbs, coins and overtake orbs going with any colour) of
	/// the orbs the player will use, one with a coin or an overtake orb first; from the orb the tutorial points at,
	/// if it does.</summary>
	internal static List<GameObject> FindChain(int max, System.Func<GameObject, bool> use = null)
	{
		List<GameObject> board = Board().Where(use ?? (o => true)).ToList();
		var best = new List<GameObject>();
		foreach (GameObject start in board.Where(o => !TutorialManager.I.AllowedObject || o == TutorialManager.I.AllowedObject))
			Extend(new List<GameObject> { start }, board, max, ref best);
		return best;
	}

	static int Score(List<GameObject> chain)
	{
		if (chain.Count < 3 || chain.All(AnyColour))
			return 0;
		return chain.Count + (chain.Any(AnyColour) ? 100 : 0);
	}

	static bool AnyColour(GameObject o)
	{
		return o.tag == "Coin" || o.tag == "stig";
	}

	static void Extend(List<GameObject> chain, List<GameObject> board, int max, ref List<GameObject> best)
	{
		if (Score(chain) > Score(best))
			best = new List<GameObject>(chain);
		if (chain.Count == max)
			return;
		string colour = chain.Where(o => !AnyColour(o)).Select(o => o.tag).FirstOrDefault();
		foreach (GameObject o in board)
		{
			if (chain.Contains(o) || !Near(o, chain[chain.Count - 1]) || (!AnyColour(o) && colour != null && o.tag != colour))
				continue;
			chain.Add(o);
			Extend(chain, board, max, ref best);
			chain.RemoveAt(chain.Count - 1);
		}
	}

	internal static bool Near(GameObject a, GameObject b)
	{
		return Vector3.Distance(a.transform.position, b.transform.position) < 1.5f;
	}

	/// <summary>The finger goes down on the first orb, drags over the others and lifts.</summary>
	internal static void Drag(List<GameObject> orbs)
	{
		Hold(orbs);
		Input.SetPointer(Input.mousePosition, false);
		Launch.Frames(1);
	}

	/// <summary>The finger goes down on the first orb and drags over the others.</summary>
	internal static void Hold(List<GameObject> orbs)
	{
		foreach (GameObject o in orbs)
		{
			Input.SetPointer(Camera.main.WorldToScreenPoint(o.transform.position), true);
			Launch.Frames(1);
		}
	}

	[Fact]
	public void PlayLevelOneFromTheMapToItsResult()
	{
		// A new player taps start on the title screen; with only the first level open, the map sends them into it.
		Launch.NewSaveFolder();
		GameHost.Boot();
		Assert.True(GameHost.RunUntil(GameHost.TitleReady));
		PlayerData p = DataMaster.I.CurrentPlayer;
		int coins = p.Coins, gears = p.Gears, fuel = p.Fuel;
		Assert.Single(p.UnlockedLevels);
		GameHost.StartButton.onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => CloseTutorialBubbles() && Game.I.gogo && Game.I.playerCanPick && Settled(), 2000));

		int coinsPicked = 0;
		while (Delegator.I.CurrentScene.IsAllowedToPickOrbs)
		{
			List<GameObject> chain = FindChain(7);
			coinsPicked += chain.Count(o => o.tag == "Coin");
			Drag(chain);
			GameHost.RunUntil(() => CloseTutorialBubbles() && (!Delegator.I.CurrentScene.IsAllowedToPickOrbs || Settled()), 1000);
		}
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult && Object.FindObjectOfType<ResultHandlerRace>(), 3000));

		Assert.Equal("1/4", MetersHandler.I.PositionText.text);
		Assert.Equal(3, DataMaster.I.GetStars(1));
		Assert.True(DataMaster.I.IsLevelUnlocked(2));
		Assert.True(coinsPicked > 0);
		Assert.Equal(coins + coinsPicked, p.Coins);
		Assert.Equal(gears + 30, p.Gears);
		Assert.Equal(fuel - DataMaster.I.GetDifficulty(1).FuelCost, p.Fuel);

		// With fewer than three levels open, continuing from the result goes straight on to the next level.
		Press(Object.FindObjectOfType<ResultHandlerRace>(), "ReturnButton");
		Assert.True(GameHost.RunUntil(() => DataMaster.I.CurrentLevel == 2 && Game.I.state == GameStates.GameLoad && Object.FindObjectOfType<PreScreenRace>(), 2000));
	}

	[Fact]
	public void OnLevelTwoAChainThroughAGearAndABombShiftsUpClearsTheRowAndMeetsTheObjective()
	{
		StartRace(OpenLevel(2));
		Enemy enemy = Object.FindObjectOfType<Enemy>();
		float enemyX = enemy.transform.position.x;
		Text objective = ObjectiveAnchorUI.I.GetComponentInChildren<ObjectiveElementBase>().ObjectiveText;
		Assert.Equal("ID_PRE_FORMAT0/1", objective.text);

		// The level's first row: two reds, a red gear and a bomb, then three more orbs that the bomb clears.
		GameObject bomb = Board().Single(o => o.tag == "Bomb");
		List<GameObject> row = Board().Where(o => Mathf.Abs(o.transform.position.y - bomb.transform.position.y) < 0.1f).OrderBy(o => o.transform.position.x).ToList();
		// The red dial shows what the chain will fill as it is dragged; the gear's needle turns with the shift.
		MeterAnalogue[] dials = MetersHandler.I.GetComponentsInChildren<MeterAnalogue>();
		Quaternion gearNeedle = dials[0].meterNeedle.localRotation;
		Hold(row.Take(4).ToList());
		Launch.Frames(30);
		float preview = dials[1].meterFillPreview.GetComponent<Image>().fillAmount;
		Drag(new List<GameObject>());
		Assert.True(preview > 0f);
		Assert.True(GameHost.RunUntil(() => row.All(o => !o), 1000));
		Assert.Equal("ID_PRE_FORMAT1/1", objective.text);
		Assert.True(GameHost.RunUntil(() => Quaternion.Angle(gearNeedle, dials[0].meterNeedle.localRotation) > 10f, 100));
		Assert.True(AdditionalObjectives.IsCompleted);
		Assert.True(GameHost.RunUntil(() => enemy.transform.position.x < enemyX, 1000));
	}

	[Fact]
	public void ABoughtTrickIsThrownAtARivalAndItsStackGoesDown()
	{
		PlayerData p = GarageJobTests.OpenGarage();
		GarageJobTests.Press(GameHost.GarageParts.TabTricks);
		GarageJobTests.Press(GameHost.GarageParts.Tricks.BuyButton);
		GarageJobTests.Press(GameHost.GarageParts.TrickBuy);
		GarageJobTests.Press(GameHost.GarageParts.Back);
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.MainMenu && !DataMaster.I.IsLoading && LevelNodeHandler.I, 2000));
		LevelNodeHandler.I.Nodes.Find(n => n.Data.LevelNumber == 2).button.GetComponent<Button>().onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLoad && !DataMaster.I.IsLoading && Object.FindObjectOfType<PreScreenRace>(), 2000));
		StartRace(Object.FindObjectOfType<PreScreenRace>());

		CheapTrickButton trick = Object.FindObjectOfType<TrickButtonHandler>().TrickButtons[0];
		Assert.Equal("2", trick.Amount.text);
		// The rivals start 2, 4 and 6 ahead: the potato goes to the nearest, which drops behind the player.
		List<Vector2> rivals = ((RaceScene)Delegator.I.CurrentScene).rivalPosition;
		float nearest = rivals[0].x;
		Assert.Equal("4/4", MetersHandler.I.PositionText.text);
		trick.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(1, p.OwnedTricks.Find(t => t.ObjectID == "TRICK_POTATO").Amount);
		Assert.Equal("1", trick.Amount.text);
		Assert.Equal(nearest - Delegator.I.TryGetTrickDataContainer().FindTrick("TRICK_POTATO").Potency, rivals[0].x);
		Assert.Equal("3/4", MetersHandler.I.PositionText.text);
		Assert.True(GameHost.RunUntil(() => MessageSystem.I.MessageText.text == "Hot potato", 300));
		// What it throws lands on a rival's car and splashes there.
		Assert.True(GameHost.RunUntil(() => Object.FindObjectsOfType<Transform>().Any(t => t.name == "TrickSplash(Clone)" && t.parent.GetComponent<RivalCarVisualsCarrier>()), 100));
		Assert.Empty(Object.FindObjectsOfType<CheapTrickColliderDetector>());

		// One trick a pick: the button waits for the next pick.
		Assert.False(trick.GetComponent<Button>().interactable);
		Drag(FindChain(3));
		Assert.True(trick.GetComponent<Button>().interactable);
	}

	[Fact]
	public void OnLevelThreeARivalBlocksAndAChainThroughTheOvertakeOrbPassesIt()
	{
		StartRace(OpenLevel(3));
		RaceScene race = (RaceScene)Delegator.I.CurrentScene;
		// A chain without the bonus keeps the player close enough for the rival ahead to pull in front.
		Drag(FindChain(3, o => o.tag != "stig" && !o.GetComponent<CubeDestroyer>().IsSpecial));
		RivalCarVisualsCarrier blocker = Object.FindObjectsOfType<RivalCarVisualsCarrier>().Single(c => c.BlockerIndicatorObject.activeSelf);
		Assert.Equal(1, race.rivalPosition.Count(r => r.y == 0f));

		// Through an overtake orb (the level starts with one) the player passes the blocker; until one has a
		// chain, the player picks another.
		Assert.True(GameHost.RunUntil(() => Game.I.playerCanPick && Settled(), 1000));
		List<GameObject> chain = FindChain(3, o => o.tag != "Coin");
		while (!chain.Any(o => o.tag == "stig"))
		{
			Drag(chain);
			Assert.True(blocker.BlockerIndicatorObject.activeSelf);
			Assert.True(GameHost.RunUntil(() => Game.I.playerCanPick && Settled(), 1000));
			chain = FindChain(3, o => o.tag != "Coin");
		}
		Drag(chain);
		Assert.False(blocker.BlockerIndicatorObject.activeSelf);
		Assert.Equal(0, race.rivalPosition.Count(r => r.y == 0f));
	}
}

/// <summary>The rules a race rests on: chains, the deadlocked board, pausing, the fuel a start needs.</summary>
public class RaceRuleTests
{
	[Fact]
	public void AChainOfOneColourMovesTheCarAndTheBoardRefills()
	{
		RaceJobTests.StartRace(RaceJobTests.OpenLevel(1));
		List<GameObject> chain = RaceJobTests.FindChain(3);
		Assert.Equal("20", RaceJobTests.MovesLeft());

		RaceJobTests.Drag(chain);
		Assert.Equal("19", RaceJobTests.MovesLeft());
		// Its orbs, popping, can't be picked again.
		RaceJobTests.Drag(chain);
		Assert.Equal("19", RaceJobTests.MovesLeft());
		Assert.True(GameHost.RunUntil(() => RaceJobTests.Board().Count == 35 && !RaceJobTests.Board().Intersect(chain).Any(), 1000));
	}

	[Fact]
	public void AChainBrokenByAnotherColourOrTooShortPicksNothing()
	{
		RaceJobTests.StartRace(RaceJobTests.OpenLevel(1));
		List<GameObject> board = RaceJobTests.Board();
		// From the orb a chain may start at: a second of its colour, then one of another colour beside that.
		GameObject first = RaceJobTests.FindChain(3).First(o => o.tag != "Coin");
		GameObject other = null;
		GameObject second = board.First(x => x != first && x.tag == first.tag && RaceJobTests.Near(x, first)
			&& (other = board.FirstOrDefault(o => o.tag != first.tag && o.tag != "Coin" && RaceJobTests.Near(o, x))) != null);
		var two = new List<GameObject> { first, second };

		RaceJobTests.Drag(new List<GameObject> { two[0], two[1], other });
		RaceJobTests.Drag(two);
		Launch.Frames(60);
		Assert.Equal(board, RaceJobTests.Board());
		Assert.Equal("20", RaceJobTests.MovesLeft());
	}

	[Fact]
	public void ADeadlockedBoardIsReshuffled()
	{
		RaceJobTests.StartRace(RaceJobTests.OpenLevel(1));
		var shown = new List<string>();
		MessageSystem.OnMessageStop += shown.Add;
		// In 2 x 2 tiles of the four colours (of the orb and the box it is picked by) no two neighbours share one: no chain is left.
		List<GameObject> board = RaceJobTests.Board();
		foreach (GameObject o in board)
		{
			Vector3 cell = o.transform.position + new Vector3(3f, 1.5f);
			o.tag = o.GetComponentInChildren<BoxCollider>().tag = GameHost.OrbColours[Mathf.RoundToInt(cell.x) % 2 + 2 * (Mathf.RoundToInt(cell.y) % 2)];
		}
		Assert.Empty(RaceJobTests.FindChain(3));

		// As after a pick, the board settles and is checked.
		Delegator.I.TryCreateMoreCubes();
		Assert.True(GameHost.RunUntil(() => board.All(o => !o) && RaceJobTests.Board().Count == 35, 2000));
		Assert.Contains("MSG_DEADLOCK", shown);
		Assert.NotEmpty(RaceJobTests.FindChain(3));
		Assert.Equal("20", RaceJobTests.MovesLeft());

		// A chain's colour holds while the board refills after a pick: two orbs and one of another colour, held
		// in columns that don't move until the refill ends, are no chain.
		List<GameObject> first = RaceJobTests.FindChain(3);
		List<GameObject> still = RaceJobTests.Board().Where(o => GameHost.OrbColours.Contains(o.tag) && first.All(f => Mathf.Abs(f.transform.position.x - o.transform.position.x) > 0.5f)).ToList();
		GameObject other = null;
		List<GameObject> held = still.SelectMany(a => still.Where(b => b != a && b.tag == a.tag && RaceJobTests.Near(a, b)), (a, b) => new List<GameObject> { a, b })
			.First(two => (other = still.FirstOrDefault(o => o.tag != two[0].tag && RaceJobTests.Near(o, two[1]))) != null);
		RaceJobTests.Drag(first);
		Launch.Frames(1);
		RaceJobTests.CloseTutorialBubbles();
		RaceJobTests.Hold(new List<GameObject> { held[0], held[1], other });
		Launch.Frames(120);
		RaceJobTests.Drag(new List<GameObject>());
		Assert.Equal("19", RaceJobTests.MovesLeft());
	}

	[Fact]
	public void APausedRaceTakesNoPicksUntilResumed()
	{
		RaceJobTests.StartRace(RaceJobTests.OpenLevel(1));
		List<GameObject> chain = RaceJobTests.FindChain(3);
		RaceJobTests.Press(GameUI.inst.RacePanel.transform, "PauseButton");
		Assert.True(GameUI.inst.GamePausedPanel.activeSelf);

		RaceJobTests.Drag(chain);
		Assert.Equal("20", RaceJobTests.MovesLeft());

		RaceJobTests.Press(GameUI.inst.GamePausedPanel.transform, "ResumeButton");
		Assert.False(GameUI.inst.GamePausedPanel.activeSelf);
		RaceJobTests.Drag(chain);
		Assert.Equal("19", RaceJobTests.MovesLeft());
	}

	[Fact]
	public void ThePreScreensGarageButtonLeadsToTheGarageAndItsBackButtonToTheLevel()
	{
		RaceJobTests.Press(RaceJobTests.OpenLevel(2), "GarageButton");
		Assert.True(GameHost.RunUntil(() => Garage.I && Game.I.state == GameStates.Garage && !DataMaster.I.IsLoading, 2000));

		GarageJobTests.Press(GameHost.GarageParts.Back);
		Assert.True(GameHost.RunUntil(() => !DataMaster.I.IsLoading && Object.FindObjectOfType<PreScreenRace>(), 2000));
		Assert.Equal(2, DataMaster.I.CurrentLevel);
	}

	[Fact]
	public void ARocketLevelsPreScreenShowsItsMissionTime()
	{
		PreScreenRobin pre = RaceJobTests.OpenLevel<PreScreenRobin>(6);
		Launch.Frames(1);
		Assert.Equal("Mission time: 20s", pre.GetComponentInChildren<PreMissionTimeDisplay>().GetComponent<Text>().text);
	}

	[Fact]
	public void WithTooLittleFuelTheRaceDoesNotStartAndTheFuelPopupShows()
	{
		PreScreenRace pre = RaceJobTests.OpenLevel(1);
		DataMaster.I.CurrentPlayer.Fuel = 1;

		RaceJobTests.Press(pre, "StartButton");
		Launch.Frames(120);
		Assert.True(ShopManager.I.FuelShopPanel.GetComponent<GameUIOutOfFuelPanel>().gameObject.activeInHierarchy);
		Assert.False(Game.I.gogo);
		Assert.Equal(GameStates.GameLoad, Game.I.state);
		Assert.Equal(1, DataMaster.I.CurrentPlayer.Fuel);
	}
}

/// <summary>A race that runs out of moves while behind offers more moves for coins.</summary>
public class RaceMovesTests
{
	/// <summary>Level 2, whose rivals are fast, played with the shortest chains and no gear orb (the shift up
	/// it asks for is never made): the last move leaves the car last and the dialog comes up.</summary>
	static RaceScene LastMoveBehind()
	{
		RaceJobTests.StartRace(RaceJobTests.OpenLevel(2));
		while (RaceJobTests.MovesLeft() != "0")
		{
			RaceJobTests.Drag(RaceJobTests.FindChain(3, o => o.GetComponent<CubeDestroyer>().GearShift <= 0));
			GameHost.RunUntil(() => UIHelper.I.BuyMoreMovesDialog.gameObject.activeSelf || RaceJobTests.Board().Count == 35, 1000);
		}
		Assert.Equal("4/4", MetersHandler.I.PositionText.text);
		Assert.True(UIHelper.I.BuyMoreMovesDialog.gameObject.activeSelf);
		return (RaceScene)Delegator.I.CurrentScene;
	}

	[Fact]
	public void DecliningMoreMovesEndsTheRaceUnqualified()
	{
		LastMoveBehind();
		UIHelper.I.BuyMoreMovesDialog.transform.Find("GiveUpButton").GetComponent<Button>().onClick.Invoke();

		Assert.False(UIHelper.I.BuyMoreMovesDialog.gameObject.activeSelf);
		ResultHandlerRace result = null;
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult && (result = Object.FindObjectOfType<ResultHandlerRace>()), 3000));
		Assert.True(result.Reached3rdNo.activeSelf);
		Assert.Equal(0, DataMaster.I.GetStars(2));
		// A level without tutorial steps, failed, still puts its result on the UI.
		Assert.NotNull(result.transform.parent);

		// A player with three levels open continues from the result to the map.
		RaceJobTests.Press(result, "ReturnButton");
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.MainMenu && !DataMaster.I.IsLoading && LevelNodeHandler.I, 2000));
		// The first play, its objective unmet, left no score for the level: the result's personal record showed none.
		Assert.DoesNotContain(Launch.Log, l => l.StartsWith("Exception"));
	}

	[Fact]
	public void BuyingMoreMovesTakesTheCoinsAndTheRaceGoesOn()
	{
		RaceScene race = LastMoveBehind();
		DataMaster.I.CurrentPlayer.Coins = 100;
		UIHelper.I.BuyMoreMovesDialog.transform.Find("BuyButton").GetComponent<Button>().onClick.Invoke();

		Assert.Equal(70, DataMaster.I.CurrentPlayer.Coins);
		Launch.Frames(300);
		Assert.NotEqual(GameStates.GameOver, Game.I.state);
		Assert.True(GameHost.RunUntil(() => RaceJobTests.CloseTutorialBubbles() && race.IsAllowedToPickOrbs && RaceJobTests.Board().Count == 35, 1000));
		RaceJobTests.Drag(RaceJobTests.FindChain(3));
		Assert.Equal("9", RaceJobTests.MovesLeft());
	}
}
