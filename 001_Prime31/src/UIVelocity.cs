/*
 * Shows the scene's velocity, taken as metres per second, converted to km/h every UpdateInterval
 * seconds. It logs an error if the scene lacks IVelocity.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Script for updating displayed values referring to velocity during the gameplay.
/// </summary>
public class UIVelocity : MonoBehaviour {

	const float MPStoMPH = 2.23694f;
	const float MPStoKMPH = 3.6f;

	public Text VelocityText;

	IVelocity iVEl;

	[Header("Requires the scene to implement IVelocity")]
	public string LocalizationFormat = "ID_KMPH{0}";
	public float UpdateInterval = 0.05f;

	/// <summary>
	/// While true, the fixed "km/h" format is used instead of the translated LocalizationFormat.
	/// </summary>
	bool DEBUGGING = true;

	void Start () {
		if(Delegator.I.CurrentScene is IVelocity)
			iVEl = (IVelocity) Delegator.I.CurrentScene;
		else {
			Debug.LogError(typeof(IVelocity) + " not implemented.");
			return;
		}

		if (!VelocityText)
			return;
		StartCoroutine(updateRoutine());
	}

    IEnumerator updateRoutine(){
		while(true){
			if(!DEBUGGING)
				VelocityText.text =  string.Format(Translation.Translate(LocalizationFormat), (iVEl.GetVelocity() * MPStoKMPH).ToString("0.0"));
			else
				VelocityText.text = string.Format("{0}km/h", (iVEl.GetVelocity() * MPStoKMPH).ToString("0.0"));
            yield return new WaitForSeconds(UpdateInterval);
		}
    }
}
