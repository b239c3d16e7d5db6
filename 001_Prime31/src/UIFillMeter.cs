using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIFillMeter : MonoBehaviour
{

	public Image FillImage;
	public Image Warning;

	private bool warn;

	public float WarningTreshold
	{
		get;
		set;
	}

	// Use this for initialization
	void Start ()
	{
		if(Warning)
			Warning.gameObject.SetActive(false);

	}
	
	/// <summary>
	/// Sets the value for the ui meter. 1.f is "full" 0.f is empty.
	/// </summary>
	/// <param name="value">Value.</param>
	public void SetValue(float value)
	{
		// The warn flag latches, so the water-level message fires once each time the value rises
		// past the threshold, not on every call above it.
		if(WarningTreshold < value && !warn)
		{
			MessageSystem.I.WaterLvlWarning();

			if(Warning)
				Warning.gameObject.SetActive(true);

			warn = true;

			
		}
		else if(WarningTreshold > value && warn)
		{
			if(Warning)
				Warning.gameObject.SetActive(false);

			warn = false;
		}



		FillImage.fillAmount = value;
	}

	IEnumerator WarningRoutine()
	{
		while(warn)
		{

			yield return null;
		}
	}


}
