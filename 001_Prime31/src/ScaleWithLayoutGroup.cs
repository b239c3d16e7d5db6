/*
 * Resizes its own RectTransform along one axis to fit its active children. The children's
 * LayoutElement preferred sizes are summed with the group's spacing, optionally clamped, and the
 * padding is added on top. This runs in Awake and whenever children are added or removed; the
 * other axis keeps its size.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(HorizontalOrVerticalLayoutGroup))]
public class ScaleWithLayoutGroup : UIBehaviour
{
    [Header("Child objects require Layout Element component (prefferedHeight)")]
    public Axis ExpandAxis = Axis.VERTICAL;
    public bool ClampMinValue;
    public float MinSize;
    public bool ClampMaxValue;
    public float MaxSize;
    public HorizontalOrVerticalLayoutGroup layout;
    protected RectTransform rectTrans;

    protected override void Awake()
    {
        rectTrans = GetComponent<RectTransform>();
        layout = GetComponent<HorizontalOrVerticalLayoutGroup>();
        base.Awake();
        calculate();
    }

    public void OnTransformChildrenChanged()
    {
        calculate();
    }

    private void calculate()
    {
        if(!rectTrans) rectTrans = GetComponent<RectTransform>();

        switch (ExpandAxis)
        {
            case Axis.VERTICAL:
                calculateVertical();
                break;

            case Axis.HORIZONTAL:
                calculateHorizontal();
                break;

            default:
                break;
        }

    }

    /// <summary>
    /// Min is applied before max, so when both are on and MinSize exceeds MaxSize, MaxSize wins.
    /// </summary>
    private float clampValue(float val)
    {
        if (ClampMinValue) val = Mathf.Max(MinSize, val);
        if (ClampMaxValue) val = Mathf.Min(MaxSize, val);
        return val;
    }

    private void calculateVertical()
    {
        float myHeight = 0;
        int i = 0;


        foreach (Transform t in transform)
        {
            // Inactive children add neither size nor spacing, and every active child needs a
            // LayoutElement.
            if (!t.gameObject.activeSelf) continue;
            LayoutElement l = t.GetComponent<LayoutElement>();
            myHeight += l.preferredHeight;

            // Spacing goes before each active child after the first: heights 40, 50 and 60 with
            // spacing 10 give 170.
            if(0 < i && i < transform.childCount)
            {
                myHeight += layout.spacing;
            }

            ++i;
        }

        myHeight = clampValue(myHeight);

        // Padding is added after clamping, so the limits bound the content only.
        myHeight += layout.padding.bottom + layout.padding.top;

        rectTrans.sizeDelta = new Vector2(rectTrans.sizeDelta.x, myHeight);
    }

    private void calculateHorizontal()
    {
        float myWidth = 0;
        int i = 0;

        foreach (Transform t in transform)
        {
            if (!t.gameObject.activeSelf) continue;
            LayoutElement l = t.GetComponent<LayoutElement>();
            myWidth += l.preferredWidth;

            if(0 < i && i < transform.childCount)
            {
                myWidth += layout.spacing;
            }

            ++i;
        }

        myWidth = clampValue(myWidth);

        myWidth += layout.padding.left + layout.padding.right;


        rectTrans.sizeDelta = new Vector2(myWidth, rectTrans.sizeDelta.y);
    }

    public enum Axis
    {
        HORIZONTAL,
        VERTICAL
    }
}
