/*
 * Pauses the Animator on Awake by setting its speed to zero. When Delegator raises
 * OnGameplayStart, it waits StartDelay seconds and restores the speed read in Awake. It can also
 * play a MasterAudio sound by name.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

[RequireComponent(typeof(Animator))]
public class AnimatorDelayedStart : MonoBehaviour {

	private Animator actrl;


	public float StartDelay = 2f;
	private float defSpeed = 1f;

	// Use this for initialization
	void Awake () {

		actrl = gameObject.GetComponent<Animator>();
		// The speed must be saved before it is zeroed, or the restore would bring back 0.
		defSpeed = actrl.speed;
		actrl.speed = 0f;

	}

	void OnEnable () {
		
		Delegator.I.OnGameplayStart += StartRoutine;

	}

	void OnDisable () {
		
		Delegator.I.OnGameplayStart -= StartRoutine;

	}

	void StartRoutine () {
		
		StartCoroutine(EnableAnimator());				
	}

	IEnumerator EnableAnimator () {
		
		yield return new WaitForSeconds(StartDelay);
		actrl.speed = defSpeed;

	}

	public void AnimationPlaySound (string soundName) {
		
		MasterAudio.PlaySound(soundName);
	}
}
