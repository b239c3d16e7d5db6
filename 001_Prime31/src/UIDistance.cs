/*
 * Finds the current scene one frame after Start. If it implements IDistance and at least one label
 * is set, both labels refresh every UpdateInterval seconds. Otherwise it logs an error or does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Script for updating displayed values referring to distance during the gameplay.
/// </summary>
public class UIDistance : MonoBehaviour {

	public Text TDistanceRemaining;
	public Text TDistanceTraveled;

	IDistance iDist;

	public bool Translate = true;
	public string DistanceRemainingFormat = "{0}m";
	public string DistanceTraveledFormat = "{0}m";

	[Header("Requires the scene to implement IDistance")]
	public float UpdateInterval = 0.05f;
	public string FloatToStringFormat = "F1";

	void Start () {
		StartCoroutine(frameAfterStart());
	}

	IEnumerator frameAfterStart(){
		yield return null;

		if(Delegator.I.CurrentScene is IDistance){
			iDist = (IDistance) Delegator.I.CurrentScene;
			// With no label assigned, the refresh loop is never started.
			if (TDistanceRemaining != null || TDistanceTraveled != null){
				StartCoroutine(updateRoutine());
			}
		}
		else
			Debug.LogError(typeof(IDistance) + " not implemented.");
	}

	IEnumerator updateRoutine(){
		while(true){
			if (TDistanceTraveled){
				// With Translate on, the format string itself is translated first. The value,
				// formatted with FloatToStringFormat, then fills {0}; 12.345 with "F1" and "{0}m"
				// gives "12.3m".
				if (Translate)
					TDistanceTraveled.text = string.Format(Translation.Translate(DistanceTraveledFormat), iDist.GetDistanceTraveled().ToString(FloatToStringFormat));
				else
					TDistanceTraveled.text = string.Format(DistanceTraveledFormat, iDist.GetDistanceTraveled().ToString(FloatToStringFormat));
			}

			// Each label is checked separately, so either one may be left unassigned.
			if (TDistanceRemaining){
				if (Translate)
					TDistanceRemaining.text = string.Format(Translation.Translate(DistanceRemainingFormat), iDist.GetDistanceRemaining().ToString(FloatToStringFormat));
				else
					TDistanceRemaining.text = string.Format(DistanceRemainingFormat, iDist.GetDistanceRemaining().ToString(FloatToStringFormat));
			}
            yield return new WaitForSeconds(UpdateInterval);
		}
	}
}
