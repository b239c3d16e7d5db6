using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the level's secondary objectives (the difficulty's SecondaryReqID with their values) that
/// suit this game mode. Awake leaves the component disabled when there are none; Start runs them,
/// a frame later when the scene and its objective UI are up, as AdditionalObjectives.ActiveObjectives.
/// </summary>
public class ObjectiveComponent : MonoBehaviour
{
	readonly List<ObjectiveBase> objectives = new List<ObjectiveBase>();
	readonly List<float> values = new List<float>();

	protected virtual void Awake()
	{
		AdditionalObjectives.ActiveObjectives = null;

		List<ObjectiveBase> found;
		Difficulty difficulty;
		if (AdditionalObjectives.GetSecondaryObjective(out found, out difficulty))
		{
			foreach (ObjectiveBase o in found)
			{
				int i = System.Array.IndexOf(difficulty.SecondaryReqID, o.ObjectiveID);
				if (i >= 0 && i < difficulty.SecondaryReqVal.Length)
				{
					objectives.Add(o);
					values.Add(difficulty.SecondaryReqVal[i]);
				}
			}
		}
		enabled = objectives.Count > 0;
	}

	protected virtual IEnumerator Start()
	{
		// A frame later, so that the objective anchor UI has set itself up; the game mode is checked here, as the
		// level's type is known once its scene has loaded.
		yield return null;
		List<ObjectiveBase> active = new List<ObjectiveBase>();
		for (int i = 0; i < objectives.Count; i++)
			if (objectives[i].IsGameModeValid())
				active.Add(AdditionalObjectives.RunObjective(objectives[i], values[i]));
		AdditionalObjectives.ActiveObjectives = active;
	}
}
