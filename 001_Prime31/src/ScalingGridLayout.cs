/*
 * Sizes the cells, spacing and padding of the attached GridLayoutGroup as fractions of this
 * object's own width, so a set number of columns fills the usable width. SetElementCount first
 * forces an immediate layout rebuild so the RectTransform width is current, then stores the count
 * and lets CalcScaling recompute every grid setting from that width minus any scroll bar width.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(GridLayoutGroup))]
public class ScalingGridLayout : MonoBehaviour {
	public RectTransform ScrollBar;
	[Range(0.01f, 0.5f)]
	public float Padding = 0.05f;
	[Header("X is Top, Y is Bottom")]
	public Vector2 AdditionalPixelTopAndBottomPadding;
	/// <summary>
	/// Fraction of the usable width per element; the total is divided by the count, so each gap is
	/// Spacing times the width.
	/// </summary>
	public float Spacing = 0.01f;
	[Header("Width controls height (w * hr) = cell h")]
	public float HeightRatio = 1.1f;
	float spacing;
	int padding;
	public int ElementsInARow;
	GridLayoutGroup group;
	RectTransform rectTrans;

	public int GetElementCountInRow() {
		return ElementsInARow;
	}

	void Awake() {
		if (group == null) {
			group = GetComponent<GridLayoutGroup>();
		}
	}

	public void ForceUpdateLayout() {
		if (group == null)
		{
			group = GetComponent<GridLayoutGroup>();
		}
		LayoutRebuilder.ForceRebuildLayoutImmediate(group.transform as RectTransform);
	}

    /// <summary>
    /// The count divides the width, so callers must pass a positive value.
    /// </summary>
    public void SetElementCount(int val) {
		ForceUpdateLayout();
		ElementsInARow = val;
		CalcScaling();
	}

    private void CalcScaling() {
		rectTrans = gameObject.GetComponent<RectTransform>();
		float w = rectTrans.rect.width;

		if (ScrollBar) {
			w -= ScrollBar.rect.width;
		}

		// Example: width 1000, 4 per row, Spacing 0.01, Padding 0.05 gives spacing 10, padding 50,
		// cell 215 by 236.5 at ratio 1.1.
		float totalSpacing = (ElementsInARow * Spacing) * w;
		float totalPad = 2f * Padding * w;
		float totalSize = w - (totalSpacing + totalPad);
		spacing = totalSpacing / ElementsInARow;
		group.constraintCount = ElementsInARow;
		padding = Mathf.FloorToInt(w * Padding);
		float cellSize = totalSize / ElementsInARow ;
		group.cellSize = new Vector2(cellSize, cellSize * HeightRatio );
		group.spacing = new Vector2(spacing, spacing);
		group.padding = new RectOffset(padding,padding,padding + Mathf.RoundToInt(AdditionalPixelTopAndBottomPadding.x), padding + Mathf.RoundToInt(AdditionalPixelTopAndBottomPadding.y));
	}
}
