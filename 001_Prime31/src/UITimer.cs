/*
 * Writes the scene's elapsed time into Timer every frame as minutes, seconds and hundredths. It
 * stays idle if the scene lacks ITimer or Timer is unset.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

/// <summary>
/// Script for updating displayed values referring to time during the gameplay.
/// </summary>
public class UITimer : MonoBehaviour {

	public Text Timer;

	ITimer iTimer;

	[Header("Requires the scene to implement ITimer")]
	public string TimeFormat = "{0}:{1}.{2}";
	public float UpdateInterval = 0.05f;


	void Start () {
		if(Delegator.I.CurrentScene is ITimer)
			iTimer = (ITimer) Delegator.I.CurrentScene;
		else
			return;

		if (!Timer)
			return;
		StartCoroutine(updateRoutine());
	}

    IEnumerator updateRoutine()
    {
		while(iTimer != null)
		{
			TimeSpan ts = TimeSpan.FromSeconds(iTimer.GetElapsedTime());
			// Example: 125.678 s gives floored TotalMinutes 2, Seconds "05" and 678/10 = "67", so
			// "2:05.67". Minutes keep counting past 60 because TotalMinutes is used.
			Timer.text =  string.Format(TimeFormat	, Mathf.FloorToInt((float)ts.TotalMinutes),
														ts.Seconds.ToString("D2"),
														(ts.Milliseconds/10).ToString("D2")
											);	
			yield return null;
		}
    }
}
