/*
 * Drives a dial gauge on a 0–100 scale: a needle, a radial fill up to it, and a preview band that
 * shows either a gain past the needle or a loss below it. Setters and the CarUpdateBarValues
 * handler only store clamped targets. Update eases the shown values toward those targets with
 * Mathf.SmoothDamp and turns them into angles and fill amounts. A preview of 100 switches on the
 * optional full-effect and reward objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeterAnalogue : MeterBase
{
    public float meterValuesAngleStart;
    public float meterValuesAngleEnd;
    private float meterValuesAngleRange;

    /// <summary>
    /// Smoothing time and speed cap for the needle; the preview band uses the private pair below,
    /// which has the same defaults.
    /// </summary>
    public float meterNeedleMovementTime = 0.2f;
    public float meterNeedleMovementSpeedMax = 100.0f;
    private float meterFillPreviewMovementTime = 0.2f;
    private float meterFillPreviewMovementSpeedMax = 100.0f;

    public RectTransform meterNeedle;
    public RectTransform meterFill;
    private Image meterFillImage;
    public RectTransform meterFillPreview;
    private Image meterFillPreviewImage;
    private float meterFillPreviewSpeed;
    public RectTransform meterDecreasePreview;
    private Image meterDecreasePreviewImage;
    private float meterDecreasePreviewSpeed;

    private float needlePositionTarget;
    private float needlePositionTargetWanted;
    private float needlePositionPreviewTarget;
    private float needlePositionPreviewTargetWanted;
    private float needlePositionDebugKeyDelta;
    private float needleSpeed;

    public GameObject PreviewFullEffectObject;

    public bool OnlyShowRewardPreviewOnce;
    public GameObject meterRewardPreview;

    public GameObject ShowTopGearStateObject;
    public GameObject MeterBlinkingEffect;
    /// <summary>
    /// Set once the reward preview has been shown under OnlyShowRewardPreviewOnce; cleared when the
    /// preview drops below 100 so it can show again.
    /// </summary>
    private bool isAlreadyShown;

    protected override void AfterStart()
    {
        needlePositionTarget = 0.0f;
        needlePositionTargetWanted = 0.0f;
        needlePositionDebugKeyDelta = 10.0f;

        needlePositionPreviewTarget = 0.0f;
        needlePositionPreviewTargetWanted = 0.0f;

        // Each assigned RectTransform must carry an Image; all fills start empty until the first
        // target arrives.
        meterFillImage = meterFill.gameObject.GetComponent<Image>();
        meterFillImage.fillAmount = 0.0f;
        meterFillPreviewImage = meterFillPreview.gameObject.GetComponent<Image>();
        meterFillPreviewImage.fillAmount = 0.0f;
        meterDecreasePreviewImage = meterDecreasePreview.gameObject.GetComponent<Image>();
        meterDecreasePreviewImage.fillAmount = 0.0f;

        meterValuesAngleRange = -meterValuesAngleStart + meterValuesAngleEnd;

        if (PreviewFullEffectObject != null)
        {
            PreviewFullEffectObject.SetActive(false);
        }

        if (meterRewardPreview)
            meterRewardPreview.SetActive(false);

        if (ShowTopGearStateObject != null)
        {
            ShowTopGearStateObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Paired with OnDisable; the top-gear handler is added only when there is an object for it
        // to toggle.
        Delegator.I.CarUpdateBarValues += updateMeterValuesGarage;
        if (ShowTopGearStateObject != null)
        {
            Delegator.I.DoShowTopGearState += ShowTopGearState;
        }
    }

    private void OnDisable()
    {
        Delegator.I.CarUpdateBarValues -= updateMeterValuesGarage;
        if (ShowTopGearStateObject != null)
        {
            Delegator.I.DoShowTopGearState -= ShowTopGearState;
        }
    }

    void Update()
    {
        // Any value below 0 ends at 0 and any value above 100 ends at 100, e.g. -5 gives 0 and 130
        // gives 100.
        if (needlePositionTargetWanted < 0.0f || needlePositionTargetWanted > 100.0f)
        {
            // try to fix downs
            if(needlePositionTargetWanted < 50.0f)
            {
                needlePositionTargetWanted = 0.0f;// if less that 50, set to 0
            }
            else
            {
                needlePositionTargetWanted = 100.0f;// if higher than 50, set to 100
            }
            
        }

        if (needlePositionPreviewTargetWanted < 0.0f || needlePositionPreviewTargetWanted > 100.0f)
        {
            // try to fix downs
            if (needlePositionPreviewTargetWanted < 50.0f)
            {
                needlePositionPreviewTargetWanted = 0.0f;// if less that 50, set to 0
            }
            else
            {
                needlePositionPreviewTargetWanted = 100.0f;// if higher than 50, set to 100
            }
        }

        float temp;
        // Eases part of the way each frame using Time.deltaTime, with the velocity kept in
        // needleSpeed between frames.
        temp = Mathf.SmoothDamp(needlePositionTarget, needlePositionTargetWanted, ref needleSpeed, meterNeedleMovementTime, meterNeedleMovementSpeedMax);
        needlePositionTarget = temp;

        // Converts to degrees along the sweep, which is end minus start. For example, start -120
        // and end 120 give a sweep of 240, so a value of 50 gives 120 degrees and a needle z
        // rotation of 120 - 120 = 0.
        float needlePositionTargetDisplay = (needlePositionTarget / 100.0f) * meterValuesAngleRange;
        meterNeedle.transform.localRotation = Quaternion.Euler(0, 0, -meterValuesAngleStart) * Quaternion.Euler(0, 0, -needlePositionTargetDisplay);

        temp = Mathf.SmoothDamp(needlePositionPreviewTarget, needlePositionPreviewTargetWanted, ref meterFillPreviewSpeed, meterFillPreviewMovementTime, meterFillPreviewMovementSpeedMax);
        needlePositionPreviewTarget = temp;

        float needlePositionPreviewTargetDisplay = (needlePositionPreviewTarget / 100.0f) * meterValuesAngleRange;

        // Preview at or past the needle: the main fill reaches the needle, and the preview band,
        // rotated by the needle's angle, covers the gap.
        if (needlePositionPreviewTargetDisplay >= needlePositionTargetDisplay)
        {
            // Fraction of a full circle, offset by 180 plus the start angle. With start -120 and
            // the needle at 120 this is (180 - 120 + 120) / 360 = 0.5, and a preview at 180 adds
            // (180 - 120) / 360 ≈ 0.167.
            meterFillImage.fillAmount = (180.0f + meterValuesAngleStart + needlePositionTargetDisplay) / 360;
            meterFillPreview.localRotation = Quaternion.Euler(0, 0, -(180.0f + meterValuesAngleStart) - needlePositionTargetDisplay);
            meterFillPreviewImage.fillAmount = (needlePositionPreviewTargetDisplay - needlePositionTargetDisplay) / 360;
        }
        else
        {
            // Preview below the needle: the main fill stops at the preview angle, and the decrease
            // band, rotated to the needle's angle, is sized to the gap between the two.
            meterFillImage.fillAmount = (180.0f + meterValuesAngleStart + needlePositionPreviewTargetDisplay) / 360;
            meterDecreasePreview.localRotation = Quaternion.Euler(0, 0, -(180.0f + meterValuesAngleStart) - needlePositionTargetDisplay);
            meterDecreasePreviewImage.fillAmount = (needlePositionTargetDisplay - needlePositionPreviewTargetDisplay) / 360;
        }
    }

    public void SetNeedlePosition(float needlePositionValueWanted)
    {
        needlePositionTargetWanted = Mathf.Clamp(needlePositionValueWanted, 0.0f, 100.0f);
    }

    public void SetNeedlePositionPreview(float needlePositionPreviewValueWanted)
    {
        needlePositionPreviewTargetWanted = Mathf.Clamp(needlePositionPreviewValueWanted, 0.0f, 100.0f);

        // Effect and reward toggling run only when PreviewFullEffectObject is assigned. The check
        // uses the clamped value, so any request of 100 or more counts as full.
        if (PreviewFullEffectObject != null)
        {
            if (needlePositionPreviewTargetWanted >= 100)
            {
                PreviewFullEffectObject.SetActive(true);

                if(meterRewardPreview)
                    if (OnlyShowRewardPreviewOnce) {
                        if (!isAlreadyShown) {
                            isAlreadyShown = true;
                            meterRewardPreview.SetActive (true);
                        }
                    } else {
                        meterRewardPreview.SetActive(true);
                    }
            }
            else
            {
                isAlreadyShown = false;
                PreviewFullEffectObject.SetActive(false);
                if(meterRewardPreview)
                    meterRewardPreview.SetActive(false);
            }
        }
    }
    
    public void ShowVisualEffect(bool large, bool hasTarget, Vector3 targetPoint)
    {
    }
    
    /// <summary>
    /// Turns the effect on at or above Game.I.lvl.MinSelectionCount and off below it, calling
    /// SetActive only when the state actually changes.
    /// </summary>
    public void ShowBlinkingEffect(float value)
    {
        if (MeterBlinkingEffect != null)
        {
            if(value >= Game.I.lvl.MinSelectionCount)
            {
                if (MeterBlinkingEffect.activeSelf == false)
                    MeterBlinkingEffect.SetActive(true);
            }else
            {
                if (MeterBlinkingEffect.activeSelf == true)
                    MeterBlinkingEffect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Ignores events for other meter numbers. With showPreview set and current below max, the
    /// preview sits 10 ahead: current 95 gives 105, clamped to 100, which also triggers the full
    /// effect. Otherwise the preview equals current and the preview fill drops to zero.
    /// </summary>
    public void updateMeterValuesGarage(int number, float current, float max, bool showPreview = false)
    {
        if (meterNumber == number)
        {
            SetNeedlePosition(current);

            if (current < max && showPreview)
                SetNeedlePositionPreview(current + 10);
            else
                SetNeedlePositionPreview(current);
        }
    }

    /// <summary>
    /// Registers as a round meter in place of the base registration.
    /// </summary>
    protected override void addMe()
    {
        MetersHandler.I.AddRoundAnalogMeter(this);
    }

    public void ShowTopGearState(bool b)
    {
        if (ShowTopGearStateObject != null)
        {
            ShowTopGearStateObject.SetActive(b);
        }
    }
}
