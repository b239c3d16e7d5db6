using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each special stage from the map by buttons and pointer: as a challenge (its card in the browser, its rival list
/// and pre-screen, the run to its end, the result in the rival list, and a week later its rewards and result
/// screen), and as a campaign node (its own pre-screen, the run and its own result panel).
/// </summary>
public class ChallengeModeTests
{
	[Fact]
	public void BurnoutDrivesToItsFinishAndScoresItsTimeLeft()
	{
		// After the countdown the picks of the first colour accelerate the car, which drives to its finish line; the
		// picks that refill a board without a chain of that colour steer it (time out gives 0).
		PlayWeekAndClaim<ChalDunsBurnout>(() =>
		{
			Launch.Frames(100);
			PickUntilOver("Red", 7);
			// A challenge run counts three stars and offers its time for sharing.
			Assert.Matches(@" with [1-9]", ShareMessages.Pending);
			Assert.NotEqual("0.0km/h", UnityEngine.Object.FindObjectOfType<UIVelocity>().VelocityText.text);
			Assert.Matches(@"^\d+:\d\d\.\d\d$", UnityEngine.Object.FindObjectOfType<UITimer>().Timer.text);
			// Once stopped, the car pushed against a side bumper keeps a finite speed.
			Rigidbody car = UnityEngine.Object.FindObjectOfType<DunsfoldScene>().PlayerCar.GetComponent<Rigidbody>();
			Assert.True(GameHost.RunUntil(() => car.velocity == Vector3.zero, 600));
			car.transform.localPosition += new Vector3(9f - car.transform.localPosition.x, 0f, 0f);
			Launch.Frames(2);
			Assert.False(float.IsNaN(car.velocity.z));
		}, score => Assert.InRange(score, 10f, 60f));
	}

	[Fact]
	public void BoatSailsUntilItFillsWithWaterAndSinks()
	{
		// Left alone it sails on, bounced and filled by what it hits, until the water sinks it; its score is the distance.
		PlayWeekAndClaim<ChalBoatDistance>(() => { }, score => Assert.InRange(score, 20f, 300f));
	}

	[Fact]
	public void RocketClimbsWithItsPicksAndLandsWhenItsTimeIsUp()
	{
		PlayWeekAndClaim<ChalRobinTimed>(() => PickUntilOver(null, 7), score => Assert.True(score > 0f));
	}

	[Fact]
	public void TrackTorCountsItsTurnipsAndScoresItsTimeLeft()
	{
		// A run that times out scores 0: the picked turnips count up to the 30 that end it.
		PlayWeekAndClaim<ChalTrackTorTimed>(() => PickUntilOver(null, 10), score => Assert.InRange(score, 36f, 60f));
	}

	[Theory]
	[InlineData(4, typeof(PreScreenDunsfoldAction), typeof(ResultHandlerDunsfold), "Red")]
	[InlineData(5, typeof(PreScreenBoat), typeof(ResultHandlerBoat), "Green")]
	[InlineData(6, typeof(PreScreenRobin), typeof(ResultHandlerRobin), null)]
	[InlineData(7, typeof(PreScreenTrackTor), typeof(ResultHandlerTrackTor), null)]
	public void ACampaignStageOpensItsOwnPreScreenAndEndsInItsOwnResult(int level, Type preScreenType, Type resultType, string picks)
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		for (int i = 3; i <= level; i++)
			DataMaster.I.UnlockLevel(i);
		DataMaster.I.SavePlayer();
		Launch.Frames(1);
		Launch.ToMainMenu();
		int fuel = DataMaster.I.CurrentPlayer.Fuel;
		LevelNodeHandler.I.Nodes.Find(n => n.Data.LevelNumber == level).button.GetComponent<Button>().onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => !DataMaster.I.IsLoading && UnityEngine.Object.FindObjectOfType(preScreenType), 2000));

		Press((Component)UnityEngine.Object.FindObjectOfType(preScreenType), "StartButton");
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLevel, 300));
		Assert.Equal(fuel - DataMaster.I.GetDifficulty(level).FuelCost, DataMaster.I.CurrentPlayer.Fuel);
		int bailed = 0;
		if (level == 5)
		{
			// The boat counts from its launch after the countdown; it bails three times, three of its bail orbs (the
			// third type) each, unless the water sinks it first.
			Assert.True(GameHost.RunUntil(() => Game.I.gogo && Game.I.playerCanPick, 600));
			for (int bail = 0; bail < 3; bail++)
				if (PickChain(picks, 3))
					bailed += 3;
			Assert.True(bailed > 0);
		}
		else
		{
			PickUntilOver(picks, 10);
			// A stage won with three stars offers its own score for sharing.
			Assert.DoesNotContain(" with 0!", ShareMessages.Pending ?? "");
		}
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult && UnityEngine.Object.FindObjectOfType(resultType), 3000));
		// The panel takes the stage's own result; a stage without tutorial steps runs on the tutorial's ignored dummy step.
		Assert.DoesNotContain(Launch.Log, l => l.StartsWith("Error: Wrong") || l.StartsWith("Exception"));
		// The time reads minutes, then seconds and hundredths of two digits each (TrackTor's turnips take under ten seconds).
		UnityEngine.Object result = UnityEngine.Object.FindObjectOfType(resultType);
		Text time = result is ResultHandlerDunsfold dunsfold ? dunsfold.Time : (result as ResultHandlerTrackTor)?.Time;
		if (time)
			Assert.Matches(@"^\d+:\d\d\.\d\d$", time.text);
		// The boat's result counts the orbs bailed and pays the level's reward for each.
		if (result is ResultHandlerBoat boat)
		{
			Assert.Equal(bailed.ToString(), boat.BailCount.text);
			Assert.True(GameHost.RunUntil(() => boat.BailingReward.text == (bailed * DataMaster.I.GetDifficulty(level).CubePickReward).ToString(), 600));
		}

		// Its return button leads back to the map.
		Press((Component)result, "ReturnButton");
		Assert.True(GameHost.RunUntil(() => DataMaster.I.CurrentLevelType == LevelScenes.MapScene && !DataMaster.I.IsLoading, 600));
	}

	/// <summary>Presses the button of that name under the panel.</summary>
	internal static void Press(Component panel, string name)
	{
		panel.GetComponentsInChildren<Button>(true).First(b => b.name == name).onClick.Invoke();
	}

	/// <summary>Picks chains until the run is over (or 40 picks).</summary>
	internal static void PickUntilOver(string colour, int max)
	{
		for (int i = 0; i < 40 && Game.I.state < GameStates.GameOver; i++)
			PickChain(colour, max);
	}

	/// <summary>
	/// Once the board rests, drags the finger over the longest chain (up to max) of the colour, or of any colour
	/// when none is named, and waits until its orbs have popped; true once they have. A resting board changes only
	/// on a pick: where it holds no chain of the colour, a chain of three of another colour refills it first.
	/// </summary>
	internal static bool PickChain(string colour, int max)
	{
		List<GameObject> refill = null;
		for (int i = 0; i < 40 && GameHost.RunUntil(() => Game.I.state >= GameStates.GameOver || Settled() && (refill = Chain(null, 3)).Count >= 3, 600) && Game.I.state < GameStates.GameOver; i++)
		{
			List<GameObject> own = Chain(colour, max), picked = own.Count >= 3 ? own : refill;
			RaceJobTests.Drag(picked);
			if (GameHost.RunUntil(() => !RaceJobTests.Board().Intersect(picked).Any(), 30) && picked == own)
				return true;
		}
		return false;
	}

	static bool Settled()
	{
		List<Vector3> before = RaceJobTests.Board().Select(o => o.transform.position).ToList();
		Launch.Frames(3);
		return before.Count == 35 && before.SequenceEqual(RaceJobTests.Board().Select(o => o.transform.position));
	}

	static List<GameObject> Chain(string colour, int max)
	{
		List<GameObject> board = RaceJobTests.Board();
		var best = new List<GameObject>();
		foreach (GameObject start in board.Where(o => o.tag != "Coin" && (colour == null || o.tag == colour)))
			Extend(new List<GameObject> { start }, board, max, ref best);
		return best;
	}

	static void Extend(List<GameObject> chain, List<GameObject> board, int max, ref List<GameObject> best)
	{
		if (chain.Count > best.Count)
			best = new List<GameObject>(chain);
		if (chain.Count == max)
			return;
		foreach (GameObject o in board.Where(o => o.tag == chain[0].tag && !chain.Contains(o) && RaceJobTests.Near(o, chain[chain.Count - 1])).ToList())
		{
			chain.Add(o);
			Extend(chain, board, max, ref best);
			chain.RemoveAt(chain.Count - 1);
		}
	}

	static UIHelper.ChallengePanels Panels(string type) => Array.Find(UIHelper.I.Challenges, p => p.ChallengeType == type);

	/// <summary>A new player's launch to the map, then the pre-screen of the first challenge of type T.</summary>
	internal static ChallengePreScreenBase OpenPreScreen<T>(out Challenge challenge) where T : Challenge
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		return FromMap<T>(out challenge);
	}

	/// <summary>From the map: the challenge button, the browser's card of the first challenge of type T and its rival
	/// list's start button; the pre-screen that this opens.</summary>
	static ChallengePreScreenBase FromMap<T>(out Challenge challenge) where T : Challenge
	{
		GameHost.ChallengeParts.MapButton.onClick.Invoke();
		ChallengeElement card = GameHost.ChallengeParts.Browser.activeElements.Select(e => e.Element).First(e => e._Challenge is T);
		challenge = card._Challenge;
		card.NormalButton.GetComponent<Button>().onClick.Invoke();
		HighscorePanel rivals = Panels(typeof(T).BaseType.Name).RivalList;
		Assert.True(GameHost.RunUntil(() => Delegator.I.CurrentScene != null && !DataMaster.I.IsLoading && rivals.gameObject.activeSelf, 300));
		rivals.StartButton.onClick.Invoke();
		return Panels(typeof(T).Name).PreScreen;
	}

	/// <summary>Starts the run from the pre-screen, plays it to its end and continues to the rival list.</summary>
	internal static Highscore Play<T>(Action play) where T : Challenge
	{
		Challenge challenge;
		ChallengePreScreenBase preScreen = FromMap<T>(out challenge);
		int fuel = DataMaster.I.CurrentPlayer.Fuel;
		preScreen.StartButton.onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLevel, 200));
		Assert.Equal(fuel - challenge.FuelCost, DataMaster.I.CurrentPlayer.Fuel);
		play();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult, 3000));

		// Continuing loads the challenge again: the ended run's result goes into the rival list.
		Press(preScreen, "ContinueButton");
		Launch.Frames(2);
		HighscorePanel rivals = Panels(typeof(T).BaseType.Name).RivalList;
		Assert.True(rivals.gameObject.activeSelf);

		// Back on the map, where the campaign is set again, the challenge keeps its run.
		Press(rivals, "MapButton");
		Assert.True(GameHost.RunUntil(() => DataMaster.I.CurrentLevelType == LevelScenes.MapScene && !DataMaster.I.IsLoading, 300));
		Assert.Contains(challenge.OwnerChallengeIndexer, DataMaster.I.CurrentPlayer.ActiveChallenges);
		Assert.True(challenge.OwnerChallengeIndexer.PlayerHasParticipated);
		return challenge.Names.Find(h => h.PlayerID == Highscore.LocalPlayerID);
	}

	/// <summary>Moves the running challenges' week into the past and launches again.</summary>
	internal static void WeekLater()
	{
		long week = TimeSpan.FromDays(7).Ticks;
		foreach (ChallengeManager.ActiveChallengeIndexer indexer in DataMaster.I.CurrentPlayer.ActiveChallenges)
		{
			indexer.StartCycle -= week;
			indexer.LastAIUpdate -= week;
		}
		DataMaster.I.SavePlayer();
		Launch.Frames(1);
		Launch.ToMainMenu();
	}

	/// <summary>The coins and gears that the challenge pays for the player's place, and its best score's reward if the player holds it.</summary>
	internal static int[] Reward(Challenge challenge)
	{
		var types = challenge.GetRewardByID(Highscore.LocalPlayerID).Types.ToList();
		if (challenge.GetBestScore().PlayerID == Highscore.LocalPlayerID)
			types.AddRange(challenge.BestScore.Types);
		return new[] { RewardType.COIN, RewardType.GEAR }.Select(r => types.Where(t => t.Type == r).Sum(t => t.Amount)).ToArray();
	}

	/// <summary>Plays the challenge of type T, then a week later opens the browser, which pays its rewards.</summary>
	static void PlayWeekAndClaim<T>(Action play, Action<float> checkScore) where T : Challenge
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		checkScore(Play<T>(play).Score);

		WeekLater();
		int coinsBefore = DataMaster.I.CurrentPlayer.Coins, gearsBefore = DataMaster.I.CurrentPlayer.Gears;
		GameHost.ChallengeParts.MapButton.onClick.Invoke();
		// The browser lists the next week's challenge and shows the ended one's result.
		Assert.Contains(GameHost.ChallengeParts.Browser.activeElements, e => e.Element._Challenge is T && e.Element._Challenge.IsActive());
		Assert.True(GameHost.ChallengeParts.ResultScreen.gameObject.activeSelf);
		Assert.IsType<T>(DataMaster.I.SelectedChallenge);
		Assert.Equal(Reward(DataMaster.I.SelectedChallenge), new[] { DataMaster.I.CurrentPlayer.Coins - coinsBefore, DataMaster.I.CurrentPlayer.Gears - gearsBefore });
		Assert.Equal(0, DataMaster.I.GetFinishedChallengeCount());
	}
}

/// <summary>The rules that the rival lists and the rewards rest on.</summary>
public class ChallengeRuleTests
{
	static ChalBoatDistance Challenge(params (string id, float score)[] scores)
	{
		var challenge = ScriptableObject.CreateInstance<ChalBoatDistance>();
		challenge.Names = scores.Select(s => (Highscore)new Highscore.Boat.Distance { PlayerID = s.id, Score = s.score }).ToList();
		challenge.Rewards = new[] { 1, 3, 10 }.Select(p => new Challenge.Reward(p, new[] { new Challenge.RewardData(RewardType.COIN, 100 / p) })).ToArray();
		return challenge;
	}

	[Fact]
	public void HighscoresRankByScoreAndTiesByPlayerID()
	{
		var challenge = Challenge(("b", 5f), ("a", 9f), ("d", 7f), ("c", 7f), ("e", -1f));
		Assert.Equal(new[] { "a", "c", "d", "b", "e" }, new[] { "a", "b", "c", "d", "e" }.OrderBy(challenge.GetPlayerIndexByID));
		Assert.Equal("a", challenge.GetBestScore().PlayerID);
		Assert.Equal(-1, challenge.GetPlayerIndexByID("nobody"));
	}

	[Fact]
	public void RewardIsTheFirstTierWhosePositionIsBeyondTheRank()
	{
		var challenge = Challenge(Enumerable.Range(0, 11).Select(i => ("p" + i.ToString("00"), 100f - i)).ToArray());
		Assert.Equal(new[] { 100, 33, 33, 10, 10 }, new[] { "p00", "p01", "p02", "p03", "p09" }.Select(p => challenge.GetRewardByID(p).Types[0].Amount));
		Assert.Null(challenge.GetRewardByID("p10"));
		Assert.Null(challenge.GetRewardByID("nobody"));
		Assert.Equal(new[] { 2, 1, 1, 0, -1 }, new[] { 0, 1, 2, 3, 10 }.Select(challenge.GetStarCount));
	}

	[Fact]
	public void ARecordedResultKeepsThePlayersBestAndOpponentsOnlyImprove()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		Challenge challenge = DataMaster.I.TryGetSinglePlayerChallenges().First(c => c is ChalRobinTimed);
		var opponents = challenge.Names.Where(h => h.PlayerID != Highscore.LocalPlayerID).ToDictionary(h => h, h => h.Score);
		foreach (float height in new[] { 40f, 25f })
			DataMaster.I.TrySetChallengeResult(challenge, new ChallengeResultData(height), c => { });
		Assert.Equal(40f, challenge.Names.Find(h => h.PlayerID == Highscore.LocalPlayerID).Score);

		// A day more of the opponents' attempts: each keeps its best.
		challenge.OwnerChallengeIndexer.LastAIUpdate -= TimeSpan.FromDays(1).Ticks;
		Assert.True(((ChallengesSinglePlayer)ChallengeManager.I).HighscoreNames.SimulateChallengeAI(challenge.OwnerChallengeIndexer));
		Assert.All(opponents, o => Assert.True(o.Key.Score >= o.Value));
		Assert.Contains(opponents, o => o.Key.Score > o.Value);

		// No opponent has played yet, their last update lies before the week's start: the notice's look-ahead runs from
		// the start, where any opponent's first try passes the player's 5 and takes the top place one update later.
		challenge.OwnerChallengeIndexer.LastAIUpdate = challenge.StartTime - TimeSpan.FromDays(1).Ticks;
		challenge.Names.ForEach(h => h.Score = -1f);
		DataMaster.I.TrySetChallengeResult(challenge, new ChallengeResultData(5f), c => { });
		Assert.Equal($"Log: Player lost reward bracket in the future @ {new DateTime(challenge.StartTime + TimeSpan.FromMinutes(challenge.AIUpdateInterval).Ticks)} {challenge.GetType()}",
			Launch.Log.Last(l => l.Contains(" in the future @ ")));
	}

	[Fact]
	public void AStartIsRefusedWithTooLittleFuelOrTooLittleTimeLeft()
	{
		Challenge challenge;
		ChallengePreScreenBase preScreen = ChallengeModeTests.OpenPreScreen<ChalBoatDistance>(out challenge);

		Delegator.I.SetFuel(challenge.FuelCost - 1 - DataMaster.I.CurrentPlayer.Fuel);
		preScreen.StartButton.onClick.Invoke();
		Delegator.I.SetFuel(1);
		challenge.EndTime = DataMaster.UtcNow.Ticks + TimeSpan.FromSeconds(challenge.MissionTime).Ticks;
		preScreen.StartButton.onClick.Invoke();

		Launch.Frames(60);
		Assert.Equal(GameStates.GameLoad, Game.I.state);
		Assert.Equal(challenge.FuelCost, DataMaster.I.CurrentPlayer.Fuel);
		Assert.False(challenge.OwnerChallengeIndexer.PlayerHasParticipated);
	}

	[Fact]
	public void TwoChallengesFinishedInOneWeekArePaidOnceEach()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		ChallengeModeTests.Play<ChalBoatDistance>(() => { });
		ChallengeModeTests.Play<ChalRobinTimed>(() => ChallengeModeTests.PickChain(null, 3));

		ChallengeModeTests.WeekLater();
		PlayerData p = DataMaster.I.CurrentPlayer;
		int coins = p.Coins, gears = p.Gears;
		// The browser pays the first and shows its result; back in the browser it pays the second.
		GameHost.ChallengeParts.MapButton.onClick.Invoke();
		Challenge first = DataMaster.I.SelectedChallenge;
		ChallengeModeTests.Press(GameHost.ChallengeParts.ResultScreen, "BrowserButton");
		Launch.Frames(2);
		Challenge second = DataMaster.I.SelectedChallenge;
		Assert.NotEqual(first._id, second._id);
		Assert.True(GameHost.ChallengeParts.ResultScreen.gameObject.activeSelf);
		ChallengeModeTests.Press(GameHost.ChallengeParts.ResultScreen, "BrowserButton");
		Launch.Frames(5);
		Assert.Equal(new[] { 0, 1 }.Select(i => ChallengeModeTests.Reward(first)[i] + ChallengeModeTests.Reward(second)[i]), new[] { p.Coins - coins, p.Gears - gears });

		// Nothing more is paid on the next launch.
		DataMaster.I.SavePlayer();
		Launch.Frames(1);
		Launch.ToMainMenu();
		coins = DataMaster.I.CurrentPlayer.Coins;
		GameHost.ChallengeParts.MapButton.onClick.Invoke();
		Launch.Frames(5);
		Assert.Equal(coins, DataMaster.I.CurrentPlayer.Coins);
		Assert.Equal(0, DataMaster.I.GetFinishedChallengeCount());
	}
}
