using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

public class RewardRotaryTests
{
	static TrafficRotary Rotary(int id) => UnityEngine.Object.FindObjectsOfType<TrafficRotary>().Single(r => r.rotaryId == id);

	static PickUpReward Crate(int id) => Rotary(id).GetComponentInChildren<PickUpReward>();

	static int Vehicles(int id)
	{
		RotaryHandler.I.TryGetVehicleCount(id, out int count);
		return count;
	}

	static int Balance(GeneralRewarder.Reward reward)
	{
		PlayerData p = DataMaster.I.CurrentPlayer;
		return reward == GeneralRewarder.Reward.Coin ? p.Coins : reward == GeneralRewarder.Reward.Gear ? p.Gears : p.Fuel;
	}

	// Runs until the map's rotaries have registered and taken the vehicles that arrived.
	static void ToMap()
	{
		Launch.ToMainMenu();
		Assert.True(GameHost.RunUntil(() => RotaryHandler.I.TryGetTrafficRotary(1, out _), 100));
		Launch.Frames(2);
	}

	// Saves and launches again, as the player closing and opening the game.
	static void Relaunch()
	{
		DataMaster.I.SavePlayer();
		Launch.Frames(1);
		ToMap();
	}

	// The player taps rotary 0's vehicles away; the last one leaves the rotary's crate.
	static void EmptyRotary0()
	{
		foreach (Button vehicle in Rotary(0).vehiclePoints.GetComponentsInChildren<Button>())
			vehicle.onClick.Invoke();
		Launch.Frames(1);
	}

	[Fact]
	public void RotariesFillByTheClockAndTheirCratePaysOnce()
	{
		Launch.NewSaveFolder();
		ToMap();
		// The first visit brings two intervals' vehicles: both rotaries full, shown on their points.
		Assert.Equal(3, Vehicles(0));
		Assert.Equal(3, Vehicles(1));
		Assert.All(Rotary(0).vehiclePoints.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("Point")), p => Assert.Equal(1, p.childCount));

		EmptyRotary0();
		Assert.Equal(0, Vehicles(0));
		Assert.Equal(3, Vehicles(1));
		Assert.Empty(Rotary(0).vehiclePoints.GetComponentsInChildren<Button>());
		PickUpReward crate = Crate(0);
		GeneralRewarder.GeneralReward content = RotaryRewards.I.rewards[crate.rewardId];
		int before = Balance(content.reward);
		crate.GetComponent<Button>().onClick.Invoke();
		crate.GetComponent<Button>().onClick.Invoke();
		Launch.Frames(1);
		Assert.Equal(before + content.amount, Balance(content.reward));
		Assert.Null(Crate(0));
		Assert.Empty(DataMaster.I.CurrentPlayer.rotaryRewards);

		// One interval later the emptied rotary fills again.
		DataMaster.I.CurrentPlayer.rotaryTick -= TimeSpan.FromMinutes(RotaryHandler.I.timerInterval).Ticks;
		Relaunch();
		Assert.Equal(3, Vehicles(0));
		Assert.Null(Crate(0));
	}

	[Fact]
	public void CrateWhoseFuelWouldOverfillTheTankGivesNothing()
	{
		Launch.NewSaveFolder();
		ToMap();
		EmptyRotary0();
		// The crate's drawn content, as saved: the fuel reward; the tank already holds twice its size.
		DataMaster.I.CurrentPlayer.rotaryRewards.Single().value = 2;
		Delegator.I.SetFuel(2 * (int)DataMaster.I.CurrentPlayer.MaxFuel - Delegator.I.GetFuel());
		Relaunch();
		int fuel = Delegator.I.GetFuel();

		Crate(0).GetComponent<Button>().onClick.Invoke();
		Launch.Frames(1);
		Assert.Equal(fuel, Delegator.I.GetFuel());
		Assert.NotNull(Crate(0));
		Assert.Single(DataMaster.I.CurrentPlayer.rotaryRewards);
	}
}

public class RewardRuleTests
{
	static WeightedReward Weighted(int weight, params (int minStars, int rewardId)[] intervals) => new WeightedReward
	{
		weight = weight,
		starIntervals = intervals.Select(i => new StarInterval { minStars = i.minStars, rewardId = i.rewardId }).ToArray()
	};

	[Fact]
	public void StarIntervalGivesTheRewardOfTheHighestReachedMinimum()
	{
		WeightedReward w = Weighted(1, (0, 4), (10, 5), (5, 6));
		Assert.Equal(4, RotaryRewards.GetRewardId(w, 0));
		Assert.Equal(6, RotaryRewards.GetRewardId(w, 9));
		Assert.Equal(5, RotaryRewards.GetRewardId(w, 10));
		Assert.Equal(-1, RotaryRewards.GetRewardId(Weighted(1, (3, 1)), 2));
		// The single starInterval counts only while starIntervals is empty.
		var old = new WeightedReward { starInterval = new StarInterval { minStars = 0, rewardId = 7 }, starIntervals = new StarInterval[0] };
		Assert.Equal(7, RotaryRewards.GetRewardId(old, 0));
	}

	[Fact]
	public void WeightedDrawFollowsTheWeightsAndNeverDrawsWeightZero()
	{
		Assert.Equal(-1, WeightedRewardBase.PickIndex(new[] { Weighted(0) }));
		var entries = new[] { Weighted(3), Weighted(0), Weighted(1) };
		UnityEngine.Random.InitState(7);
		int[] drawn = new int[3];
		for (int i = 0; i < 4000; i++)
			drawn[WeightedRewardBase.PickIndex(entries)]++;
		Assert.Equal(0, drawn[1]);
		Assert.InRange(drawn[0] / (float)drawn[2], 2.6f, 3.4f);
	}
}

public class RewardMissionTests
{
	static OpenQuest Quest(string param) => new OpenQuest { QuestID = "Q" + param, Message = "CompletedLevel", Param = param, Target = 1, Reward = MissionRewardUI.Reward.Gear, Amount = 3 };

	static void TapBox(MissionRewardUI.Reward reward)
	{
		MissionRewardHelper.I.popup.GetComponent<MissionRewardUI>().buttons.Single(b => b.reward == reward).buttonOn.GetComponent<Button>().onClick.Invoke();
	}

	// Level 1 pays its own quest at its end; the quest of 12 orbs counts the orbs picked over the runs and pays once.
	[Fact]
	public void FinishedLevelsPayTheirQuestsOnceInTheMissionPopup()
	{
		PreScreenRace pre = RaceJobTests.OpenLevel(1);
		PlayerData p = DataMaster.I.CurrentPlayer;
		OpenQuest orbs = p.openQuests.Single(q => q.Message == "OrbsPicked");
		GameObject popup = MissionRewardHelper.I.popup;
		Assert.False(popup.activeSelf);

		TutorialTests.PlayToResult(pre);
		Assert.True(popup.activeSelf);
		Assert.Equal(new[] { orbs }, p.openQuests);
		Assert.InRange(orbs.Progress, 1, orbs.Target - 1);
		int coins = p.Coins;
		TapBox(MissionRewardUI.Reward.Coin);
		Assert.Equal(coins + 20, p.Coins);
		// The popup closes once the coins have been counted up.
		Assert.True(GameHost.RunUntil(() => !popup.activeSelf, 1000));
		Assert.Equal(coins + 20, p.Coins);

		for (int run = 0; run < 3 && p.openQuests.Count > 0; run++)
		{
			p.Save(false);
			Launch.ToMainMenu();
			p = DataMaster.I.CurrentPlayer;
			LevelNodeHandler.I.Nodes.Find(n => n.Data.LevelNumber == 1).button.GetComponent<Button>().onClick.Invoke();
			Assert.True(GameHost.RunUntil(() => Object.FindObjectOfType<PreScreenRace>(), 2000));
			RaceJobTests.StartRace(Object.FindObjectOfType<PreScreenRace>());
			// The quest that a pick completes is paid after the race, not over the board.
			while (Game.I.state == GameStates.GameLevel)
			{
				Assert.False(MissionRewardHelper.I.popup.activeSelf);
				ChallengeModeTests.PickChain(null, 7);
			}
			Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult, 3000));
		}
		Assert.Empty(p.openQuests);
		int gears = p.Gears;
		TapBox(MissionRewardUI.Reward.Gear);
		Assert.True(GameHost.RunUntil(() => !MissionRewardHelper.I.popup.activeSelf, 1000));
		Assert.Equal(gears + 5, p.Gears);
	}

	// Each window waits for its button, and shows once; the car's confirm takes the player to the garage.
	[Fact]
	public void FinishedLevelOneShowsTheCarTrickAndChallengeItUnlocksEachUntilClosed()
	{
		TutorialTests.PlayToResult(RaceJobTests.OpenLevel(1));
		var seen = new System.Collections.Generic.List<string>();
		while (GameHost.RunUntil(() => UnlockManager.I.GetCurrent() is UnlockWindow w && w.IsActive, 300))
		{
			UnlockBase window = UnlockManager.I.GetCurrent();
			seen.Add(window.ObjectData is ChallengeUnlock c ? c.Challenge._id : window.GetType().Name);
			window.GetComponentsInChildren<Button>().Single().onClick.Invoke();
			Assert.False(window.gameObject.activeSelf);
		}
		Assert.Superset(new System.Collections.Generic.HashSet<string> { "UnlockCar", "UnlockTrick", "SP_BOAT_1", "SP_BURNOUT_1", "SP_ROBIN_1" }, new System.Collections.Generic.HashSet<string>(seen));
		Assert.Equal(seen.Distinct(), seen);
		Assert.True(GameHost.RunUntil(() => DataMaster.I.CurrentLevelType == LevelScenes.Garage, 300));
		// The map's spinner armed itself when level 2 opened.
		Assert.True(DataMaster.I.CurrentPlayer.spinnerLevel.enabled);
	}

	[Fact]
	public void OnlyAFinishedRunOfTheQuestsLevelAdvancesIt()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		var quests = DataMaster.I.CurrentPlayer.openQuests;
		quests.Clear();
		quests.Add(Quest("2"));
		quests.Add(Quest(""));

		QuestMessages.I.CompletedLevel(2, 0);
		Assert.All(quests, q => Assert.Equal(0, q.Progress));
		Assert.False(MissionRewardHelper.I.popup.activeSelf);

		QuestMessages.I.CompletedLevel(1, 2);
		Assert.Equal(new[] { "Q2" }, quests.Select(q => q.QuestID));
		Assert.Equal(0, quests[0].Progress);
		Assert.True(MissionRewardHelper.I.popup.activeSelf);
	}
}
