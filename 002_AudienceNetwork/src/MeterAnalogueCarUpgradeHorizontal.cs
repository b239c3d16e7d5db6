/*
 * Shows three horizontal fills on a 0–100 scale: the current value, a preview value and a maximum.
 * In Update, each eases toward its target with Mathf.SmoothDamp and is drawn as fillAmount = value
 * / 100. Values arrive through the CarUpdateBarValues event, filtered by meterNumber, and only set
 * targets. It keeps MeterBase's default addMe, so it registers through
 * MetersHandler.I.AddBaseMeter.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeterAnalogueCarUpgradeHorizontal : MeterBase
{
    public float meterBarMovementTime = 0.2f;
    public float meterBarMovementSpeedMax = 100.0f;
    /// <summary>
    /// Smoothing settings for the preview and max fills; these are not exposed in the Inspector.
    /// </summary>
    private float meterFillPreviewMovementTime = 0.2f;
    private float meterFillPreviewMovementSpeedMax = 100.0f;
    private float meterFillMaxMovementTime = 0.2f;
    private float meterFillMaxMovementSpeedMax = 100.0f;

    public RectTransform meterFill;
    private Image meterFillImage;
    private float meterFillSpeed;

    public RectTransform meterFillPreview;
    private Image meterFillPreviewImage;
    private float meterFillPreviewSpeed;

    public RectTransform meterFillMax;
    private Image meterFillMaxImage;
    private float meterFillMaxSpeed;

    private float barPositionTarget;
    private float barPositionTargetWanted;
    private float barPositionPreviewTarget;
    private float barPositionPreviewTargetWanted;
    private float barPositionMaxTarget;
    private float barPositionMaxTargetWanted;
    private float barPositionDebugKeyDelta;

    protected override void AfterStart()
    {
        barPositionTarget = 0.0f;
        barPositionTargetWanted = 0.0f;
        barPositionPreviewTarget = 0.0f;
        barPositionPreviewTargetWanted = 0.0f;
        barPositionMaxTarget = 0.0f;
        barPositionMaxTargetWanted = 0.0f;
        barPositionDebugKeyDelta = 10.0f;

        meterFillImage = meterFill.gameObject.GetComponent<Image>();
        meterFillImage.fillAmount = 0.0f;
        meterFillPreviewImage = meterFillPreview.gameObject.GetComponent<Image>();
        meterFillPreviewImage.fillAmount = 0.0f;
        meterFillMaxImage = meterFillMax.gameObject.GetComponent<Image>();
        meterFillMaxImage.fillAmount = 0.0f;


        // Runs last in setup, after targets and fills are reset. OnEnable, which Unity calls
        // before Start, has already subscribed updateBarValues to CarUpdateBarValues.
        Delegator.I.GetUpgradeBarValues(meterNumber);

    }

    void Update()
    {

        // Only the current-value target gets this out-of-range snap; the preview and max targets
        // rely on their setters' clamping.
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

        // Each fill has its own velocity field, so the three bars ease independently of one
        // another.
        temp = Mathf.SmoothDamp(barPositionTarget, barPositionTargetWanted, ref meterFillSpeed, meterBarMovementTime, meterBarMovementSpeedMax);
        barPositionTarget = temp;

        temp = Mathf.SmoothDamp(barPositionPreviewTarget, barPositionPreviewTargetWanted, ref meterFillPreviewSpeed, meterFillPreviewMovementTime, meterFillPreviewMovementSpeedMax);
        barPositionPreviewTarget = temp;

        temp = Mathf.SmoothDamp(barPositionMaxTarget, barPositionMaxTargetWanted, ref meterFillMaxSpeed, meterFillMaxMovementTime, meterFillMaxMovementSpeedMax);
        barPositionMaxTarget = temp;

        // The 0–100 scale maps to fillAmount 0–1, e.g. 45 gives 0.45.
        meterFillImage.fillAmount = barPositionTarget / 100.0f;

        meterFillPreviewImage.fillAmount = barPositionPreviewTarget / 100.0f;

        meterFillMaxImage.fillAmount = barPositionMaxTarget / 100.0f;
    }

    private void OnEnable()
    {
        Delegator.I.CarUpdateBarValues += updateBarValues;
    }

    private void OnDisable()
    {
        Delegator.I.CarUpdateBarValues -= updateBarValues;
    }

    public void SetBarPosition(float barPositionValueWanted)
    {
        barPositionTargetWanted = Mathf.Clamp(barPositionValueWanted, 0.0f, 100.0f);
    }

    public void SetBarPositionPreview(float barPositionPreviewValueWanted)
    {
        barPositionPreviewTargetWanted = Mathf.Clamp(barPositionPreviewValueWanted, 0.0f, 100.0f);
    }

    public void SetBarPositionMax(float barPositionMaxValueWanted)
    {
        barPositionMaxTargetWanted = Mathf.Clamp(barPositionMaxValueWanted, 0.0f, 100.0f);
    }

    /// <summary>
    /// Ignores events for other meter numbers. The preview moves only when showPreview is set and
    /// current is below max: it goes to current + 10, clamped to 100, so 60 gives 70. Otherwise it
    /// keeps whatever target it last had. The max bar always follows max.
    /// </summary>
    public void updateBarValues(int number, float current, float max, bool showPreview = false)
    {
        if (meterNumber == number)
        {
            SetBarPosition(current);

            if (current < max && showPreview)
                SetBarPositionPreview(current + 10);

            SetBarPositionMax(max);
        }
    }
}
