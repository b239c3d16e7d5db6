using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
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

	// The vehicles of rotary 0 leave, as the vehicle's own script tells the handler; the emptied rotary is rewarded.
	static void EmptyRotary0()
	{
		while (RotaryHandler.I.TryRemoveVehicle(0)) { }
		Assert.True(RotaryHandler.I.TrySetRotaryReward(0));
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
		Relaunch();
		PickUpReward crate = Crate(0);
		Assert.NotNull(crate);
		Assert.Equal(0, Vehicles(0));
		GeneralRewarder.GeneralReward content = RotaryRewards.I.rewards[crate.rewardId];
		int before = Balance(content.reward);
		crate.MouseDown();
		crate.MouseDown();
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
		DataMaster.I.CurrentPlayer.rotaryRewards.Add(new PlayerData.RewardData { index = 0, value = 2 });
		Delegator.I.SetFuel(2 * (int)DataMaster.I.CurrentPlayer.MaxFuel - Delegator.I.GetFuel());
		Relaunch();
		int fuel = Delegator.I.GetFuel();

		Crate(0).MouseDown();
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

	[Fact]
	public void FinishingLevelOnePaysItsQuestInTheMissionPopup()
	{
		PreScreenRace pre = RaceJobTests.OpenLevel(1);
		Assert.Contains(DataMaster.I.CurrentPlayer.openQuests, q => q.QuestID == "QUEST_LEVEL_1");
		GameObject popup = MissionRewardHelper.I.popup;
		Assert.False(popup.activeSelf);

		TutorialTests.PlayToResult(pre);
		Assert.True(popup.activeSelf);
		Assert.Empty(DataMaster.I.CurrentPlayer.openQuests);
		int coins = DataMaster.I.CurrentPlayer.Coins;

		MissionRewardUI ui = popup.GetComponent<MissionRewardUI>();
		ui.buttons.Single(b => b.reward == MissionRewardUI.Reward.Coin).buttonOn.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(coins + 20, DataMaster.I.CurrentPlayer.Coins);
		// The popup closes once the coins have been counted up.
		Assert.True(GameHost.RunUntil(() => !popup.activeSelf, 1000));
		Assert.Equal(coins + 20, DataMaster.I.CurrentPlayer.Coins);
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
