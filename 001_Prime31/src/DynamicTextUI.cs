/*
 * A Text subclass that shows numbers scaled by Multiplier.
 */
using UnityEngine;
using UnityEngine.UI;

public class DynamicTextUI : Text {

    public bool RoundTheFloat = false;
    public float Multiplier = 1.0f;

    public void SetTextFloat(float v) {
        // For example, v = 1.5 with Multiplier 2 shows "3.00", or "3" when RoundTheFloat is set.
        if(RoundTheFloat) text = Mathf.RoundToInt(v*Multiplier).ToString();
        else text = (v*Multiplier).ToString("0.00");
    }

    public void SetTextInt(int v) {
        // An int times a float gives a float, so a non-integer Multiplier can print decimals.
        text = (v*Multiplier).ToString();
    }
}
