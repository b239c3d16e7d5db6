/*
 * Drives a single horizontal fill on a 0–100 scale that eases toward a wanted value with
 * Mathf.SmoothDamp each frame. The setters only change the target, and the meter registers with
 * MetersHandler.I as a bar meter.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeterAnalogueHorizontal : MeterBase
{
    public float meterBarMovementTime = 0.2f;
    public float meterBarMovementSpeedMax = 100.0f;

    public RectTransform meterBar;
    private Image meterBarImage;
    private float barSpeed;

    private float barPositionTarget;
    private float barPositionTargetWanted;
    private float barPositionDebugKeyDelta;

    protected override void AfterStart()
    {
        barPositionTarget = 0.0f;
        barPositionTargetWanted = 0.0f;
        barPositionDebugKeyDelta = 10.0f;

        meterBarImage = meterBar.gameObject.GetComponent<Image>();
        meterBarImage.fillAmount = 0.0f;

    }

    void Update()
    {
        if (barPositionTargetWanted < 0.0f || barPositionTargetWanted > 100.0f)
        {
            // try to fix downs
            if (barPositionTargetWanted < 50.0f)
            {
                barPositionTargetWanted = 0.0f;// if less that 50, set to 0
            }
            else
            {
                barPositionTargetWanted = 100.0f;// if higher than 50, set to 100
            }
        }

        float temp = 0.0f;

        temp = Mathf.SmoothDamp(barPositionTarget, barPositionTargetWanted, ref barSpeed, meterBarMovementTime, meterBarMovementSpeedMax);
        barPositionTarget = temp;

        // The 0–100 scale maps to fillAmount 0–1.
        meterBarImage.fillAmount = barPositionTarget / 100.0f;
    }

    public void SetBarPosition(float barPositionValueWanted)
    {
        barPositionTargetWanted = Mathf.Clamp(barPositionValueWanted, 0.0f, 100.0f);
    }

    /// <summary>
    /// Adds to the wanted value, not the currently shown one, so several quick calls accumulate
    /// before the bar catches up; e.g. wanted 90 plus 20 clamps to 100.
    /// </summary>
    public void AddToBarPosition(float value)
    {
        barPositionTargetWanted = Mathf.Clamp(barPositionTargetWanted + value, 0.0f, 100.0f);
    }

    protected override void addMe() {
        MetersHandler.I.AddBarAnalogMeter(this);
    }
}
