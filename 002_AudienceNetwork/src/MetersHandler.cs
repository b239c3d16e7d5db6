/*
 * Hub for the race HUD's meters and texts. Meter components register themselves by meterNumber
 * through the Add methods, which fill sparse lists. Delegator events wired in OnEnable route
 * needle values, previews, effects, gear numbers, distance, position and speed to those meters and
 * texts. The component is reached through the static I, which is set in Awake. GetMeterPosition
 * turns a meter's target point into a world point for spawning particle effects, either directly
 * or by projecting between the scene and particle cameras.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MetersHandler : MonoBehaviour 
{
	public MeterAnalogueHorizontal DistanceBarMeter;
	
	public Text PositionText;
	public Text DistanceText;
	
	public Text GearText;
	public Text NumericSpeedText;

	public GameObject GearReadyVisualObject;
	public GameObject GearDroppingWarningVisualObject;
	
	public GameObject GearChangeVisualPrefab;
	
	private List<MeterAnalogue> 		meters;
	private List<MeterAnalogueHorizontal> 		bars;
	private List<MeterLcd> 				lcds;
	private List<MeterBase> 			posis;

	/// <summary>
	/// Meter whose needle preview is currently set, or -1 for none; this lets a -1 request clear
	/// it.
	/// </summary>
	private int lastMeterToSetPre = -1;
	
	/// <summary>
	/// Last gear shown, starting at 0; setGearText compares against it to keep downshifts silent.
	/// </summary>
	private int lastGear;
	
	private float desiredSpeedNumber;
	private float currentSpeedNumber;
	bool isSlow;

	Camera sceneCam;
	Camera particleCam;
	
	private void Awake ()
	{
		meters = new List<MeterAnalogue>();
		bars = new List<MeterAnalogueHorizontal>();
		lcds = new List<MeterLcd>();
		posis = new List<MeterBase>();
		
		_inst = this;
	}
	
	private void Start ()
	{
		transform.localPosition = Vector3.zero;
		StartCoroutine(init());
		if(GearReadyVisualObject != null)
		{
			GearReadyVisualObject.SetActive(false);
		}
		
		if(Delegator.I.CurrentScene.UI_WidthMatchingCanvasInScene != null)
		{
			sceneCam = Delegator.I.CurrentScene.UI_WidthMatchingCanvasInScene.GetComponent<Canvas>().worldCamera;
		}
		// The lookup name includes a trailing space and must match the scene object's name
		// exactly.
		particleCam = GameObject.Find("ParticleCamera ").GetComponent<Camera>();
	}
	
	private void Update()
	{
		if(NumericSpeedText && isSlow)
		{
			// Eases by a Time.deltaTime fraction each frame: moving from 0 toward 100 with
			// deltaTime 0.02, the value becomes 2. The text shows the value rounded up.
			currentSpeedNumber = Mathf.Lerp(currentSpeedNumber, desiredSpeedNumber, Time.deltaTime);
			NumericSpeedText.text = "" + Mathf.Ceil(currentSpeedNumber);
		}
	
	}
	
	
	/// <summary>
	/// After a 0.1 s wait, sets the defaults: a full distance bar, position 4/4, and gear 1 without
	/// the change effect.
	/// </summary>
	private IEnumerator init ()
	{
		yield return new WaitForSeconds(0.1f);
		if(DistanceBarMeter)
			DistanceBarMeter.SetBarPosition(100);
		if(PositionText)
			PositionText.text = "4/4";

		setGearText(1, true);
	}
	
	private void OnEnable ()
	{
		Delegator.I.OnMeterValueChange += SetValueToMeter;
		Delegator.I.OnMeterPreviewValueChange += SetPreviewToMeter;
		Delegator.I.OnDistanceAndPositionChange += setDistanceAndPosition;
		Delegator.I.OnGearShift += setGearText;
		// TellMeterPosition is hooked only when secondary objectives are off. OnDisable checks the
		// same flag, so the flag must not change between enable and disable for the removal to
		// match.
		if(!DataMaster.I.SecondaryObjectivesEnabled)
		{
			Delegator.I.TellMeterPosition += GetMeterPosition;
		}
		Delegator.I.ShowMeterVisualEffect += ShowMeterVisualEffect;
		
		Delegator.I.ShowGearReadyVisualEffect += ShowGearReadyVisualEffect;
		Delegator.I.OnShowMeterBlinkingEffect += ShowMeterBlinkingEffect;

		Delegator.I.ShowGearDropWarning += ShowGearDoppingWarning;

		Delegator.I.ShowGearPreview += SetGearPreview;

		Delegator.I.ShowSpeedNumber += SetSpeedText;
	}
	
	private void OnDisable ()
	{
		Delegator.I.OnMeterValueChange -= SetValueToMeter;
		Delegator.I.OnMeterPreviewValueChange -= SetPreviewToMeter;
		Delegator.I.OnDistanceAndPositionChange -= setDistanceAndPosition;
		Delegator.I.OnGearShift -= setGearText;
		if(!DataMaster.I.SecondaryObjectivesEnabled)
		{
			Delegator.I.TellMeterPosition -= GetMeterPosition;
		}
		Delegator.I.ShowMeterVisualEffect -= ShowMeterVisualEffect;
		
		Delegator.I.ShowGearReadyVisualEffect -= ShowGearReadyVisualEffect;
		Delegator.I.OnShowMeterBlinkingEffect -= ShowMeterBlinkingEffect;

		Delegator.I.ShowGearDropWarning -= ShowGearDoppingWarning;
		
		Delegator.I.ShowGearPreview -= SetGearPreview;

		Delegator.I.ShowSpeedNumber -= SetSpeedText;

	}
	
	
	//**********ADD METERS*************//
	    
    public void AddRoundAnalogMeter(MeterAnalogue ma)
    {
		// Pads the list with nulls up to meterNumber, so registering meter 3 first yields [null,
		// null, null, ma]. A repeated number replaces the earlier meter. Every meter is also
		// stored in posis for GetMeterPosition.
		while(ma.meterNumber + 1 > meters.Count)
        {
	        meters.Add(null);
        }
		meters[ma.meterNumber] = ma;
		AddBaseMeter(ma);
    }
	
	public void AddBarAnalogMeter(MeterAnalogueHorizontal ma)
    {
		while(ma.meterNumber + 1 > bars.Count)
		{
			bars.Add(null);
		}
		bars[ma.meterNumber] = ma;
		AddBaseMeter(ma);
	}
	
	public void AddLCDMeter(MeterLcd ml)
    {
		while(ml.meterNumber + 1 > lcds.Count)
        {
	        lcds.Add(null);
        }
		lcds[ml.meterNumber] = ml;
		AddBaseMeter(ml);
    }
	
	public void AddBaseMeter(MeterBase m)
	{
		while(m.meterNumber + 1 > posis.Count)
        {
	        posis.Add(null);
        }
		posis[m.meterNumber] = m;
	}
	
	//VALUE SETTERS
	public void SetValueToMeter(int number, float value)
	{
		// Numbers at or above the registered count are ignored.
		if(number < meters.Count)
		{
			meters[number].SetNeedlePosition(value);
		}
	}
	
	public void SetPreviewToMeter(int number, float value)
	{
		if(number < meters.Count)
		{
			// A value of -1 clears: the preview of the last previewed meter is set back to 0 and
			// that meter is forgotten. Any other number sets that meter's preview and remembers
			// it.
			if(number == -1)
			{
				if(lastMeterToSetPre != -1)
				{
					meters[lastMeterToSetPre].SetNeedlePositionPreview(0);
					lastMeterToSetPre = -1;
				}
			}
			else
			{
				meters[number].SetNeedlePositionPreview(value);
				lastMeterToSetPre = number;
			}
		}
	}
	
	public void setDistanceAndPosition(int distance, int pos, int raceDist)
	{
		if(DistanceBarMeter)
		{
			// Percent of the race covered: 250 of 1000 gives 25.
			DistanceBarMeter.SetBarPosition(((float)distance/((float)raceDist)) * 100);
		}
		if(DistanceText)
		{
			// The shown distance is clamped to 0..600000.
			DistanceText.text = "" + Mathf.Clamp(distance, 0, 600000);
		}
		if(PositionText)
		{
			PositionText.text = "" + (pos) + "/4";
		}
	}
	
	public void setGearText(int gear, bool silent)
	{
		// A gear lower than the last one forces silent, so the gear change effect appears only for
		// equal or higher gears.
		if(lastGear > gear)
		{
			silent = true;
		}
		
		if(GearText)
		{
			GearText.text = "" + gear;
		}
		if(GearChangeVisualPrefab != null && !silent)
		{
			// The effect spawns at meter 0's particle point, using the parent's rotation.
			Instantiate(GearChangeVisualPrefab, GetMeterPosition(0), transform.parent.rotation);
		}
		
		SetGear(gear);
	}
	
	public void SetGear(int gear)
	{
		// Shows the gear on the first LCD meter if one is registered, and records it for the next
		// downshift check.
		if(lcds.Count > 0 && lcds[0] != null)
		{
			lcds[0].SetGearNumber(gear);
		}
		lastGear = gear;
	}
	
	public void SetGearPreview(int gear)
	{
		if(lcds.Count > 0 && lcds[0] != null)
		{
			lcds[0].SetGearNumberPreview(gear);
		}
	}
	
	public Vector3 GetMeterPosition(int number, int c = 0)
	{
		if(number < posis.Count && posis[number] != null)
		{
			// Meters in the main view return their target point scaled by 1024 / Screen.height; at
			// a screen height of 768 the factor is about 1.33.
			if(posis[number].IsInMain)
			{
				return posis[number].ParticleTargetPosition * (1024f / Screen.height);
			}
			else
			{
				// Other meters are projected to screen space by the scene canvas camera, then back
				// into the particle camera's world at depth 20.
				if(sceneCam != null && particleCam != null)
				{
					Vector3 screenPoint = sceneCam.WorldToScreenPoint(posis[number].ParticleTargetPosition);
					return (particleCam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 20)));
				}
			}
		}
		// Unregistered numbers and missing cameras fall back to the origin.
		return Vector3.zero;
	}

	public void ShowMeterVisualEffect(int number, bool large, bool hasTarget, Vector3 targetPoint)
	{
		if(number < meters.Count)
		{
			meters[number].ShowVisualEffect(large, hasTarget, targetPoint);
		}
	}
	
	public void ShowMeterBlinkingEffect(int number, float value)
	{
		if(number < meters.Count)
		{
			meters[number].ShowBlinkingEffect(value);
		}
	}
	
	public void ShowGearReadyVisualEffect(bool isShow)
	{
		if(GearReadyVisualObject != null)
		{
			GearReadyVisualObject.SetActive(isShow);
		}
	}

	public void ShowGearDoppingWarning(bool isShown)
	{
		if(GearDroppingWarningVisualObject != null)
		{
			GearDroppingWarningVisualObject.SetActive(isShown);
		}
	}

	//***********GLOBAL ACCESS**************//
	public static MetersHandler I
	{
		get
		{
			return _inst;
		}
	}
	/// <summary>
	/// Set in Awake; null until a MetersHandler has woken.
	/// </summary>
	public static MetersHandler _inst;

	public void SetSpeedText(float number, bool slow)
	{
		if(NumericSpeedText)
		{
			isSlow = slow;
			// Slow mode stores the target and lets Update ease toward it; otherwise the rounded-up
			// value is written at once. Without NumericSpeedText the call has no effect.
			if(slow)
			{
				desiredSpeedNumber = number;
			}
			else
			{
				NumericSpeedText.text = "" + Mathf.Ceil(number);
			}
		}

	}
}
