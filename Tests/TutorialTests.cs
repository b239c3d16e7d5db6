using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The first level's tutorial, driven by the events that the map, the race and its orb field send
/// (Game.LoadLevel, GameUILoadingPanel, CubeHandler).
/// </summary>
public class TutorialTests
{
	static readonly GameObject[] orbs = new GameObject[2];

	// What the bubble on screen says; null when none is up.
	static string Shown()
	{
		TutorialPanel bubble = Object.FindObjectsOfType<TutorialPanel>().SingleOrDefault();
		return bubble ? bubble.BubbleText.text : null;
	}

	static string Send(TutorialEventTypes e, int picks = 0)
	{
		TutorialManager.I.ShowInGameTutorialMessage(e, picks);
		Launch.Frames(3);
		return Shown();
	}

	// The player taps the bubble's close button, if one is up.
	static void CloseBubble()
	{
		Object.FindObjectOfType<TutorialPanel>()?.CloseTutorialPanel();
		Launch.Frames(1);
	}

	// A new player on the map; the race's orb field hands the tutorial the orb it asks for, as CubeHandler does.
	static void NewPlayer()
	{
		Launch.NewSaveFolder();
		Launch.ToMainMenu();
		// The map settles: its rotaries take their first vehicles, which the caravan step waits for.
		Launch.Frames(10);
		for (int i = 0; i < orbs.Length; i++)
			orbs[i] = new GameObject("Orb" + i);
		Delegator.I.OnSettingAllowedOrb = i => TutorialManager.I.SetAllowedOrb(orbs[i]);
	}

	// Level 1 chosen on the map: Game.LoadLevel sets the level and tells the tutorial.
	static string LoadLevel1()
	{
		DataMaster.I.CurrentLevel = 1;
		TutorialManager.I.NewLevelLoaded(1);
		Launch.Frames(3);
		return Shown();
	}

	// A finished pick of the allowed orb, as CubeHandler reports it.
	static string Pick()
	{
		TutorialManager.I.CloseTutorialBubble(false, false);
		return Send(TutorialEventTypes.Pick, 1);
	}

	static List<string> PlayLevel1()
	{
		var shown = new List<string> { LoadLevel1() };
		shown.Add(Send(TutorialEventTypes.Before_Start));
		CloseBubble();
		shown.Add(Send(TutorialEventTypes.After_Start));
		shown.Add(Pick());
		shown.Add(Send(TutorialEventTypes.Post_Race));
		return shown;
	}

	[Fact]
	public void FirstLevelShowsItsStepsInOrderOnceAndNoneOnTheNextPlay()
	{
		NewPlayer();
		Assert.Equal(new[] { "ID_TUTORIAL_1_WELCOME", "ID_TUTORIAL_1_GOAL", "ID_TUTORIAL_1_PICK", "ID_TUTORIAL_1_WELL_DONE", null }, PlayLevel1());
		Assert.Equal("15", DataMaster.I.CurrentPlayer.TutorialProgress.Split(',')[0]);
		Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Story(Clone)");

		Assert.All(PlayLevel1(), Assert.Null);
		Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "Story(Clone)");
	}

	[Fact]
	public void AnEventOtherThanTheNextStepsShowsNothingAndKeepsItsPlace()
	{
		NewPlayer();
		LoadLevel1();
		CloseBubble();
		Assert.Null(Send(TutorialEventTypes.After_Start));
		Assert.Null(Send(TutorialEventTypes.Pick, 1));
		Assert.Equal("ID_TUTORIAL_1_GOAL", Send(TutorialEventTypes.Before_Start));
	}

	[Fact]
	public void TextBubbleHoldsTheRaceAndThePickStepLetsOnlyItsOrbThrough()
	{
		NewPlayer();
		LoadLevel1();
		CloseBubble();
		Send(TutorialEventTypes.Before_Start);
		Assert.True(TutorialManager.I.TutorialIsBlocking);
		CloseBubble();
		Assert.False(TutorialManager.I.TutorialIsBlocking);

		Send(TutorialEventTypes.After_Start);
		Assert.False(TutorialManager.I.TutorialIsBlocking);
		Assert.False(TutorialManager.I.IsTouchAllowed(orbs[1]));
		Assert.True(TutorialManager.I.IsTouchAllowed(orbs[0]));
		Pick();
		Assert.True(TutorialManager.I.IsTouchAllowed(orbs[1]));
	}
}
