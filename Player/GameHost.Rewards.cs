using System;
using System.Collections.Generic;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rewards and the tutorial: the rotaries on the map and their pick-up crates, the mission reward popup, the
/// particles that rewards fly with, the tutorial's data prefab (Resources/Tutorial.json) with its bubbles, and
/// the story panels.
/// </summary>
public static partial class GameHost
{
	static partial void AddRewardParts(GameObject ui)
	{
		// The scene's scripts wake once it is built, so their singletons are not set yet.
		var particles = ui.GetComponent<UIParticleHandler>();
		foreach (string kind in new[] { "COIN", "GEAR", "FUEL" })
		{
			RewardShuriken(particles, kind + "_SPINNER_REWARD");
			RewardShuriken(particles, kind + "_MISSION_REWARD");
		}
		var info = ui.GetComponentInChildren<GameUIInformationDisplay>();
		if (!info.coinTarget)
			info.coinTarget = Make("CoinIcon", info.transform);
		if (!info.gearTarget)
			info.gearTarget = Make("GearIcon", info.transform);
		if (!info.fuelTarget)
			info.fuelTarget = Make("FuelIcon", info.transform);

		// The rotaries' state lives with the player, so their handler stays with the first scene.
		Add<RotaryHandler>(Make("RotaryHandler"), "RotaryHandler");
		// A vehicle is tapped away by its button (TrafficRotary listens); the crate is picked up by its own.
		Resources.Register("Rewards/Vehicle", () => new GameObject("Vehicle", typeof(Button)));
		Resources.Register("Rewards/PickUpReward", () =>
		{
			var holder = new GameObject("PickUpReward");
			var crate = Make("Crate", holder.transform);
			UnityEventTools.AddVoidPersistentListener(crate.AddComponent<Button>().onClick, crate.AddComponent<PickUpReward>().MouseDown);
			return holder;
		});
		Add<RotaryRewards>(Make("RotaryRewards"), "RotaryRewards").pickUpRewardPrefab = Resources.Load<GameObject>("Rewards/PickUpReward");

		// Quests finished in a race are paid out at its end, those finished before the launch once the game is up.
		Add<MissionRewardHelper>(Make("MissionRewardHelper", ui.transform)).popup = MissionPopup(ui);

		Resources.Register("Tutorial/TutorialData", BuildTutorialData);
		UnityEngine.Object.FindObjectOfType<TutorialManager>().TutorialDataPrefab = Resources.Load<GameObject>("Tutorial/TutorialData");
		Resources.Register("Tutorial/Story", () => new GameObject("Story"));
		var stories = Add<StoryLauncher>(Make("StoryLauncher", ui.transform), "StoryLauncher");
		foreach (StoryLauncher.Story story in stories.Stories)
			story.Prefab = Resources.Load<GameObject>("Tutorial/Story");
	}

	/// <summary>The map's spinner and rotaries, each rotary with its vehicle points.</summary>
	static partial void AddMapRewardParts(GameObject map)
	{
		Add<SpinnerTarget>(Make("SpinnerTarget", map.transform));
		for (int i = 0; i < RotaryHandler.I.numberOfRotarys; i++)
		{
			var rotary = Make("Rotary" + i, map.transform).AddComponent<TrafficRotary>();
			rotary.rotaryId = i;
			rotary.vehiclePrefab = Resources.Load<GameObject>("Rewards/Vehicle");
			rotary.vehiclePoints = Make("VehiclePoints", rotary.transform);
			for (int p = 0; p < RotaryHandler.I.numberOfVehicles; p++)
				Make("Point" + p, rotary.vehiclePoints.transform);
		}
	}

	/// <summary>A reward particle effect for UIParticleHandler, unless another part has given one with this id.</summary>
	static void RewardShuriken(UIParticleHandler handler, string id)
	{
		if (handler.FindShuriken(id))
			return;
		Resources.Register("Particles/" + id, () =>
		{
			var go = new GameObject(id);
			go.AddComponent<ParticleSystem>();
			go.AddComponent<ParticleController>();
			return go;
		});
		var shuriken = new UIParticleHandler.Shuriken { ID = id, Prefab = Resources.Load<ParticleController>("Particles/" + id) };
		int n = handler.Shurikens == null ? 0 : handler.Shurikens.Length;
		Array.Resize(ref handler.Shurikens, n + 1);
		handler.Shurikens[n] = shuriken;
	}

	/// <summary>The mission reward popup: three target slots and, for each reward, its box (on) and its
	/// opened box (off), whose tap gives the reward.</summary>
	static GameObject MissionPopup(GameObject ui)
	{
		var popup = Panel("MissionRewardPopup", ui);
		var rewardUI = Add<MissionRewardUI>(popup, "MissionRewardUI");
		rewardUI.targets = Make("Targets", popup.transform);
		for (int i = 1; i <= 3; i++)
			Make("Target" + i, rewardUI.targets.transform);
		rewardUI.buttons = new List<MissionRewardUI.RewardButton>();
		var give = new Dictionary<MissionRewardUI.Reward, UnityEngine.Events.UnityAction>
		{
			{ MissionRewardUI.Reward.Coin, rewardUI.GiveCoin },
			{ MissionRewardUI.Reward.Fuel, rewardUI.GiveFuel },
			{ MissionRewardUI.Reward.Gear, rewardUI.GiveGear },
			{ MissionRewardUI.Reward.Potato, rewardUI.GivePotato },
		};
		foreach (var kv in give)
		{
			var box = Panel(kv.Key + "Box", popup);
			var on = Make("On", box.transform);
			UnityEventTools.AddVoidPersistentListener(on.AddComponent<Button>().onClick, kv.Value);
			rewardUI.buttons.Add(new MissionRewardUI.RewardButton { reward = kv.Key, buttonOn = on, buttonOff = Make("Off", box.transform) });
		}
		return popup;
	}

	/// <summary>The windows of what a race unlocks: on its result, the map and the garage.</summary>
	static void AddUnlockWindows(UnlockManager unlocks)
	{
		int mask = 1 << (int)LevelScenes.MapScene | 1 << (int)LevelScenes.Garage | 1 << (int)LevelScenes.RaceLevel;
		AddUnlockWindow<UnlockCar>(unlocks, typeof(Car), mask);
		AddUnlockWindow<UnlockTrick>(unlocks, typeof(CheapTrick), mask);
		AddUnlockWindow<UnlockChallenge>(unlocks, typeof(ChallengeUnlock), mask);
	}

	/// <summary>The unlock window that shows what data (a car, trick or challenge) unlocks, with its close
	/// button; the car's also with its confirm and early-buy buttons.</summary>
	static void AddUnlockWindow<T>(UnlockManager unlocks, Type data, int sceneMask) where T : UnlockWindow
	{
		Resources.Register("Rewards/" + typeof(T).Name, () =>
		{
			var window = new GameObject(typeof(T).Name).AddComponent<T>();
			GameObject close = MakeButton("CloseButton", window.transform, window.Clicked).gameObject;
			if (window is UnlockCar car)
			{
				car.CloseButton = close;
				car.ConfirmButton = MakeButton("ConfirmButton", window.transform, car.Clicked).gameObject;
				car.BuyButton = MakeButton("BuyButton", window.transform, car.TryBuyCar).gameObject;
				car.UnlockPriceText = Make("PriceText", window.transform).AddComponent<Text>();
			}
			return window.gameObject;
		});
		unlocks.UnlockTypes.Add(new UnlockManager.UnlockPairPrefab(data.FullName) { Prefab = Resources.Load<GameObject>("Rewards/" + typeof(T).Name), SceneMask = sceneMask });
	}

	[Serializable]
	class TutorialFile
	{
		public TutorialLevelFile[] Levels;
		public TutorialMessage[] SpecialMessages;
	}

	[Serializable]
	class TutorialLevelFile
	{
		public TutorialStep[] TutorialSteps;
	}

	/// <summary>The tutorial's data prefab: one TutorialLevelData per level (level 1 first) with the steps of
	/// Resources/Tutorial.json, and the bubbles that show them.</summary>
	static GameObject BuildTutorialData()
	{
		var file = JsonUtility.FromJson<TutorialFile>(Resources.Load<TextAsset>("Tutorial").text);
		var data = new GameObject("TutorialData").AddComponent<TutorialData>();
		data.TextBubblePrefab = TutorialBubble("TextBubble");
		data.PromptBubblePrefab = TutorialBubble("PromptBubble");
		// The prompt darkens the screen around the board, and its clip moves a point that draws the finger's trail.
		var mask = Make("Mask", data.PromptBubblePrefab.transform).AddComponent<RectTransform>().gameObject.AddComponent<TutorialMask>();
		mask.maskBackgroundTop = MeterImage("Top", mask.transform).gameObject;
		mask.maskBackgroundBottom = MeterImage("Bottom", mask.transform).gameObject;
		mask.maskBackgroundLeft = MeterImage("Left", mask.transform).gameObject;
		mask.maskBackgroundRight = MeterImage("Right", mask.transform).gameObject;
		mask.maskAnchorLeft = mask.maskAnchorBottom = 0.1f;
		mask.maskAnchorRight = 0.9f;
		mask.maskAnchorTop = 0.6f;
		var trail = Make("TrailPoint", data.PromptBubblePrefab.transform).AddComponent<UITrailPointForAnchor>();
		trail.gameObject.AddComponent<Animator>();
		trail.LRenderer = Make("Trail", trail.transform).AddComponent<LRenderer>();
		data.DummyObjectPrefab = new GameObject("DummyBubble");
		data.UITappingHand = new GameObject("UITappingHand");
		data.MapTappingHand = new GameObject("MapTappingHand");
		data.SpecialMessages = file.SpecialMessages;
		data.TutorialLevels = new TutorialLevelData[file.Levels.Length];
		for (int i = 0; i < file.Levels.Length; i++)
		{
			data.TutorialLevels[i] = Make("Level" + (i + 1), data.transform).AddComponent<TutorialLevelData>();
			data.TutorialLevels[i].TutorialSteps = file.Levels[i].TutorialSteps;
		}
		return data.gameObject;
	}

	static GameObject TutorialBubble(string name)
	{
		var panel = new GameObject(name).AddComponent<TutorialPanel>();
		panel.HeaderText = Make("Header", panel.transform).AddComponent<Text>();
		panel.BubbleText = Make("Text", panel.transform).AddComponent<Text>();
		var movable = Make("MovablePanel", panel.transform);
		movable.AddComponent<Image>();
		panel.MovablePanel = movable.AddComponent<RectTransform>();
		UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(Make("CloseButton", panel.transform).AddComponent<Button>().onClick, panel.CloseTutorialPanel);
		return panel.gameObject;
	}
}
