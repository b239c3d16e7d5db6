using System.Collections;
using UnityEngine;

/// <summary>
/// One step of a cheap trick's effect (TrickVisual.Steps). RaceScene runs the steps in order:
/// an IYield step is waited for, an IAction step acts at once.
/// </summary>
public abstract class SO_TrickBase : ScriptableObject
{
}

/// <summary>
/// A trick step that the race waits for before the next one.
/// </summary>
public interface IYield
{
	IEnumerator Enumerator();
}

/// <summary>
/// A trick step that acts on the race and the targeted rival (its index in rivalPosition).
/// </summary>
public interface IAction
{
	void Action(RaceScene scene, int opponent, CheapTrick trick);
}

/// <summary>
/// A trick step that sends its effect (what the trick throws) to the targeted rival's car, through
/// CarRaceVisuals.ShowDirtyTrickEffect.
/// </summary>
public class SO_TrickEffect : SO_TrickBase, IAction
{
	public GameObject Effect;

	public void Action(RaceScene scene, int opponent, CheapTrick trick)
	{
		scene.CarRaceVisualsObject.SendMessage("ShowDirtyTrickEffect", new DirtyTrickData(opponent, Effect));
	}
}

/// <summary>
/// A trick step that sets the targeted rival back by the trick's potency.
/// </summary>
public class SO_TrickSetBack : SO_TrickBase, IAction
{
	public void Action(RaceScene scene, int opponent, CheapTrick trick)
	{
		scene.rivalPosition[opponent] = new Vector2(scene.rivalPosition[opponent].x - trick.Potency, scene.rivalPosition[opponent].y);
	}
}
