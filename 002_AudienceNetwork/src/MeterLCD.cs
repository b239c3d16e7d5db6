/*
 * Shows a gear number as text and, when both arrow objects are assigned, an up or down arrow
 * comparing a preview gear with the current one. The setters reject negative values with a log
 * message, and Update refreshes the arrows each frame from the stored numbers.
 */
using UnityEngine;
using UnityEngine.UI;

public class MeterLcd : MeterBase
{
    public RectTransform meterGearDisplay;
    private int gearNumber;
    private int gearNumberPreview;

    public GameObject meterGearUpPreviewObject;
    public GameObject meterGearDownPreviewObject;

    protected override void AfterStart()
    {
        gearNumber = 0;
        gearNumberPreview = 0;

        if (meterGearUpPreviewObject != null)
        {
            meterGearUpPreviewObject.SetActive(false);
        }

        if (meterGearDownPreviewObject != null)
        {
            meterGearDownPreviewObject.SetActive(false);
        }
    }

    void Update()
    {

        if (meterGearUpPreviewObject && meterGearDownPreviewObject)
        {
            // A preview below the current gear shows the down arrow, an equal one hides both, and
            // a higher one shows the up arrow; e.g. gear 3 with preview 4 shows up.
            if (gearNumberPreview < gearNumber)
            {
                meterGearUpPreviewObject.SetActive(false);
                meterGearDownPreviewObject.SetActive(true);
            }
            else if (gearNumberPreview == gearNumber)
            {
                meterGearUpPreviewObject.SetActive(false);
                meterGearDownPreviewObject.SetActive(false);
            }
            if (gearNumberPreview > gearNumber)
            {
                meterGearDownPreviewObject.SetActive(false);
                meterGearUpPreviewObject.SetActive(true);
            }
        }

    }

    public void SetGearNumber(int gearNumberValueWanted)
    {
        if (gearNumberValueWanted >= 0)
        {
            gearNumber = gearNumberValueWanted;

            // Requires a Text component on meterGearDisplay.
            meterGearDisplay.GetComponent<Text>().text = gearNumber.ToString();

            // Resetting the preview to the new gear hides both arrows on the next Update until a
            // new preview is set.
            gearNumberPreview = gearNumber;
        }
        else
        {
            Debug.Log("Set Gear Number value less than 0!");
        }
    }

    public void SetGearNumberPreview(int gearNumberPreviewValueWanted)
    {
        if (gearNumberPreviewValueWanted >= 0)
        {
            gearNumberPreview = gearNumberPreviewValueWanted;
        }
        else
        {
            Debug.Log("Set Gear Number Preview value less than 0!");
        }
    }

    protected override void addMe()
    {
        // Registers with MetersHandler.I as an LCD meter in place of the base registration.
        MetersHandler.I.AddLCDMeter(this);
    }
}
