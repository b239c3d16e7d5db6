/*
 * Reports a pooled object's disabling through OnDisableEvent. With PersistThroughScenes set, the
 * same callback also runs on the delegator's before-level-change event, so it fires even when
 * Unity does not disable the object.
 */
using System;
using UnityEngine;

public class ObjectPoolEvents : MonoBehaviour
{
	public bool PersistThroughScenes;

	public Delegator.Action<GameObject> OnDisableEvent;

	public Delegator.Action<GameObject, GameObject> OnDestroyEvent;

	public GameObject OriginalObject { get; set; }

	private void Start()
	{
		if (PersistThroughScenes)
		{
			Delegator.I.OnBeforeLevelChange += OnDisable;
		}
	}

	public ObjectPoolEvents()
	{
	}

	private void OnDestroy()
	{
		Delegator.I.OnBeforeLevelChange -= OnDisable;
	}

	private void destroyEvent()
	{
		if (OnDestroyEvent != null)
		{
			OnDestroyEvent(OriginalObject, gameObject);
		}
	}

	private void OnDisable()
	{
		if (OnDisableEvent != null)
		{
			OnDisableEvent(gameObject);
		}
	}
}
