/*
 * Subscribes to the current scene's foul-start event, if the scene supports one, and activates the
 * listed objects when a foul start happens.
 */
using System.Collections.Generic;
using UnityEngine;

public class FoulStartEvents : MonoBehaviour
{
	public List<GameObject> EnableObjectsOnFoulStart = new List<GameObject>();

	IFoulStart scene;

	void Start()
	{
		if (Delegator.I.CurrentScene is IFoulStart)
		{
			scene = Delegator.I.CurrentScene as IFoulStart;
			scene.RegisterFoulEvent(onFoulStart);
		}
	}

	/// <summary>
	/// Subscription happens only in Start, so disabling and then re-enabling this component leaves
	/// it unregistered.
	/// </summary>
	void OnDisable()
	{
		if (scene != null)
		{
			scene.UnRegisterFoulEvent(onFoulStart);
		}
	}

	void onFoulStart()
	{
		if (EnableObjectsOnFoulStart != null)
		{
			foreach (GameObject go in EnableObjectsOnFoulStart)
			{
				if (go)
					go.SetActive(true);
			}
		}
	}
}
