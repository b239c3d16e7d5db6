using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The first level's tutorial, from the map's level node through the race's start and first pick.</summary>
public class TutorialTests
{
	// What the bubble on screen says; null when none is up.
	internal static string Shown()
	{
		TutorialPanel bubble = Object.FindObjectsOfType<TutorialPanel>().SingleOrDefault();
		return bubble ? bubble.BubbleText.text : null;
	}

	// The player taps the bubble's close button, if one is up.
	internal static void CloseBubble()
	{
		TutorialPanel bubble = Object.FindObjectOfType<TutorialPanel>();
		if (bubble)
			RaceJobTests.Press(bubble, "CloseButton");
		Launch.Frames(1);
	}

	// The player presses the level's start and closes what holds the race; runs until it goes and the board
	// has settled.
	static void StartRace(PreScreenRace pre, List<string> shown)
	{
		RaceJobTests.Press(pre, "StartButton");
		Launch.Frames(3);
		shown.Add(Shown());
		Go(shown);
	}

	internal static void Go(List<string> shown)
	{
		CloseBubble();
		Assert.True(GameHost.RunUntil(() => Game.I.gogo && Game.I.playerCanPick && Settled(), 2000));
		shown.Add(Shown());
	}

	static bool Settled()
	{
		List<Vector3> before = RaceJobTests.Board().Select(o => o.transform.position).ToList();
		Launch.Frames(5);
		return before.Count == 35 && before.SequenceEqual(RaceJobTests.Board().Select(o => o.transform.position));
	}

	// The first pick: the longest chain from the orb the tutorial points at.
	static string Pick()
	{
		RaceJobTests.Drag(RaceJobTests.FindChain(7));
		Launch.Frames(3);
		return Shown();
	}

	// Plays the level to its result, closing the tutorial's bubbles as they hold the race.
	internal static void PlayToResult(PreScreenRace pre)
	{
		StartRace(pre, new List<string>());
		while (Delegator.I.CurrentScene.IsAllowedToPickOrbs)
		{
			RaceJobTests.Drag(RaceJobTests.FindChain(7));
			GameHost.RunUntil(() =>
			{
				if (TutorialManager.I.TutorialIsBlocking)
					CloseBubble();
				return !Delegator.I.CurrentScene.IsAllowedToPickOrbs || Settled();
			}, 1000);
		}
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameOverResult, 3000));
	}

	static List<string> PlayToFirstPick(PreScreenRace pre)
	{
		var shown = new List<string> { Shown() };
		StartRace(pre, shown);
		shown.Add(Pick());
		return shown;
	}

	[Fact]
	public void FirstLevelShowsItsStepsInOrderOnceAndNoneOnTheNextPlay()
	{
		Assert.Equal(new[] { "Welcome to your first race!", "Finish ahead of your rivals.", "Pick the orbs to drive.", "Well done!" }, PlayToFirstPick(RaceJobTests.OpenLevel(1)));
		Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Story(Clone)");

		DataMaster.I.SavePlayer();
		Launch.Frames(1);
		Launch.ToMainMenu();
		LevelNodeHandler.I.Nodes.Find(n => n.Data.LevelNumber == 1).button.GetComponent<Button>().onClick.Invoke();
		Assert.True(GameHost.RunUntil(() => Game.I.state == GameStates.GameLoad && !DataMaster.I.IsLoading && Object.FindObjectOfType<PreScreenRace>(), 2000));
		Assert.All(PlayToFirstPick(Object.FindObjectOfType<PreScreenRace>()), Assert.Null);
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "Story(Clone)");
	}
}

public class TutorialRuleTests
{
	static string Send(TutorialEventTypes e, int picks = 0)
	{
		TutorialManager.I.ShowInGameTutorialMessage(e, picks);
		Launch.Frames(3);
		return TutorialTests.Shown();
	}

	[Fact]
	public void AnEventOtherThanTheNextStepsShowsNothingAndKeepsItsPlace()
	{
		RaceJobTests.OpenLevel(1);
		TutorialTests.CloseBubble();
		// Events as the race and its orb field send them, out of the steps' order.

		Assert.Null(Send(TutorialEventTypes.After_Start));
		Assert.Null(Send(TutorialEventTypes.Pick, 1));
		Assert.Equal("Finish ahead of your rivals.", Send(TutorialEventTypes.Before_Start));
	}

	[Fact]
	public void TextBubbleHoldsTheRaceAndThePickStepTakesOnlyItsOrb()
	{
		PreScreenRace pre = RaceJobTests.OpenLevel(1);
		RaceJobTests.Press(pre, "StartButton");
		Launch.Frames(90);
		Assert.True(TutorialManager.I.TutorialIsBlocking);
		Assert.False(Game.I.gogo);

		TutorialTests.Go(new List<string>());
		GameObject allowed = TutorialManager.I.AllowedObject;
		Assert.NotNull(allowed);
		List<GameObject> chain = RaceJobTests.FindChain(7);
		Assert.Same(allowed, chain[0]);
		// The same chain from its other end: the first orb is not the allowed one, so nothing is picked.
		RaceJobTests.Drag(Enumerable.Reverse(chain).ToList());
		Assert.Equal("20", RaceJobTests.MovesLeft());
		Assert.False(TutorialManager.I.IsTouchAllowed(chain[1]));

		RaceJobTests.Drag(chain);
		Assert.Equal("19", RaceJobTests.MovesLeft());
		Assert.Null(TutorialManager.I.AllowedObject);
	}
}
