/*
 * One frame after enabling, plays the assigned animation with each state's start time shifted by
 * local Y position times OffsetScale.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class AnimationOffsetByYPos : UIBehaviour
{
	public Animation AnimationToControl = null;
	public float OffsetScale = 1f;

	protected override void OnEnable()
	{
		StartCoroutine(DelayedStart());
	}

	protected IEnumerator DelayedStart()
	{
		yield return null; // 1 frame should be sufficient for sizes to become non-zero
		initialize();
	}

	void initialize()
	{
		if( AnimationToControl )
		{
			AnimationToControl.Play();
			foreach( AnimationState state in AnimationToControl )
			{
				// For example, with y = 40 and a scale of 0.01, every state starts 0.4 s in.
				state.time += transform.localPosition.y * OffsetScale;
			}
		}
	}
}
