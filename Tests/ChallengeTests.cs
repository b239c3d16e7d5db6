using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each challenge mode from the map's challenge button: its card in the browser, its rival list and pre-screen,
/// the run to its end, the result in the rival list, and a week later its rewards and result screen.
/// </summary>
public class ChallengeModeTests
{
	[Fact]
	public void BurnoutEndsAtTheFinishAndItsTimeLeftWinsFirstPlace()
	{
		// After the countdown the picks accelerate the car, but it needs physics to reach the finish, whose
		// trigger ends the run: the score is the time left.
		PlayWeekAndClaim<ChalDunsBurnout>(scene =>
		{
			Launch.Frames(100);
			Pick(0, 5);
			Launch.Frames(30);
			((IGameOverTrigger)scene).OnGameOver();
		}, score => Assert.InRange(score, 60f, 69f), coins: 300, gears: 30);
	}

	[Fact]
	public void BoatSinksWhenItFillsWithWaterAndComesLast()
	{
		// Left alone, the boat sails until it fills with water and sinks.
		PlayWeekAndClaim<ChalBoatDistance>(scene => { }, score => Assert.True(score > 0f), coins: 50, gears: 0);
	}

	[Fact]
	public void RocketLaunchesWithTheFirstPickAndLandsWhenItsTimeIsUp()
	{
		// The rocket needs physics to climb, so its height stays 0.
		PlayWeekAndClaim<ChalRobinTimed>(scene => Pick(0, 3), score => Assert.Equal(0f, score), coins: 50, gears: 0);
	}

	[Fact]
	public void TrackTorEndsWhenAllTurnipsArePickedAndItsTimeLeftWinsFirstPlace()
	{
		PlayWeekAndClaim<ChalTrackTorTimed>(scene =>
		{
			Pick(0, 10);
			Launch.Frames(30);
			Pick(0, 20);
		}, score => Assert.InRange(score, 55f, 60f), coins: 300, gears: 30);
	}

	/// <summary>A pick of count pieces of a type, as the cube field reports it.</summary>
	static void Pick(int type, int count)
	{
		Delegator.I.picked.stageScore = count;
		Delegator.I.CubesPicked(type, count);
	}

	static UIHelper.ChallengePanels Panels(string type) => Array.Find(UIHelper.I.Challenges, p => p.ChallengeType == type);

	/// <summary>From the map: the browser's card of the first challenge of type T, its rival list's race button; the
	/// pre-screen that this opens.</summary>
	internal static ChallengePreScreenBase OpenPreScreen<T>(out Challenge challenge) where T : Challenge
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		GameHost.ChallengeParts.MapButton.onClick.Invoke();
		ChallengeElement card = GameHost.ChallengeParts.Browser.activeElements.Select(e => e.Element).First(e => e._Challenge is T);
		challenge = card._Challenge;
		card.OnChallengeClicked();
		HighscorePanel rivals = Panels(typeof(T).BaseType.Name).RivalList;
		Assert.True(GameHost.RunUntil(() => Delegator.I.CurrentScene != null && !DataMaster.I.IsLoading && rivals.gameObject.activeSelf, 300));
		rivals.LoadRace();
		return Panels(typeof(T).Name).PreScreen;
	}

	/// <summary>
	/// Opens the challenge from the browser, starts it, plays it, continues after its end, then moves its week
	/// into the past, launches again and opens the browser, which pays its rewards.
	/// </summary>
	static void PlayWeekAndClaim<T>(Action<SceneBase> play, Action<float> checkScore, int coins, int gears) where T : Challenge
	{
		Challenge challenge;
		ChallengePreScreenBase preScreen = OpenPreScreen<T>(out challenge);
		HighscorePanel rivals = Panels(typeof(T).BaseType.Name).RivalList;
		int fuel = DataMaster.I.CurrentPlayer.Fuel;
		preScreen.TryStartRace();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLevel, 200));
		Assert.Equal(fuel - challenge.FuelCost, DataMaster.I.CurrentPlayer.Fuel);
		play(Delegator.I.CurrentScene);
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult, 1500));

		// Continuing loads the challenge again: the ended run's result goes into the rival list.
		preScreen.LoadChallenge();
		Launch.Frames(2);
		Assert.True(rivals.gameObject.activeSelf);
		Highscore mine = challenge.Names.Find(h => h.PlayerID == Highscore.LocalPlayerID);
		checkScore(mine.Score);

		// Back on the map, where the campaign is set again, the challenge keeps its run.
		rivals.ReturnToMap();
		Assert.True(GameHost.RunUntil(() => DataMaster.I.CurrentLevelType == LevelScenes.MapScene && !DataMaster.I.IsLoading, 300));
		ChallengeManager.ActiveChallengeIndexer indexer = challenge.OwnerChallengeIndexer;
		Assert.Contains(indexer, DataMaster.I.CurrentPlayer.ActiveChallenges);
		Assert.True(indexer.PlayerHasParticipated);
		long week = TimeSpan.FromDays(7).Ticks;
		indexer.StartCycle -= week;
		indexer.LastAIUpdate -= week;
		DataMaster.I.SavePlayer();
		Launch.Frames(1);

		Launch.ToMainMenu();
		int coinsBefore = DataMaster.I.CurrentPlayer.Coins, gearsBefore = DataMaster.I.CurrentPlayer.Gears;
		GameHost.ChallengeParts.MapButton.onClick.Invoke();
		// The browser lists the next week's challenge and shows the ended one's result.
		Assert.Contains(GameHost.ChallengeParts.Browser.activeElements, e => e.Element._Challenge is T && e.Element._Challenge.IsActive());
		Assert.True(GameHost.ChallengeParts.ResultScreen.gameObject.activeSelf);
		Assert.Equal(challenge._id, DataMaster.I.SelectedChallenge._id);
		Assert.Equal(coinsBefore + coins, DataMaster.I.CurrentPlayer.Coins);
		Assert.Equal(gearsBefore + gears, DataMaster.I.CurrentPlayer.Gears);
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
	}

	[Fact]
	public void AStartIsRefusedWithTooLittleFuelOrTooLittleTimeLeft()
	{
		Challenge challenge;
		ChallengePreScreenBase preScreen = ChallengeModeTests.OpenPreScreen<ChalBoatDistance>(out challenge);

		Delegator.I.SetFuel(challenge.FuelCost - 1 - DataMaster.I.CurrentPlayer.Fuel);
		preScreen.TryStartRace();
		Delegator.I.SetFuel(1);
		challenge.EndTime = DataMaster.UtcNow.Ticks + TimeSpan.FromSeconds(challenge.MissionTime).Ticks;
		preScreen.TryStartRace();

		Launch.Frames(60);
		Assert.Equal(GameStates.GameLoad, Game.I.state);
		Assert.Equal(challenge.FuelCost, DataMaster.I.CurrentPlayer.Fuel);
		Assert.False(challenge.OwnerChallengeIndexer.PlayerHasParticipated);
	}
}
