/*
 * A GridLayoutGroup that works out cell size, spacing and padding from its own width whenever its
 * rect changes, so that ElementsInARow cells fill each row. Padding and Spacing are fractions of
 * the width, HeightRatio sets cell height from cell width, and the extra top and bottom pixels are
 * added to the padding. It also keeps the last known height and has helpers that estimate a row's
 * vertical position.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutScaler : GridLayoutGroup {

    [Range(0, 0.5f)]
    public float Padding = 0.05f;
    public float Spacing = 0.01f;
    [Header("Width controls height (w * hr) = cell h")]
    public float HeightRatio = 1.1f;

    [Header("Ignore the values above, only the below ones will matter o__O")]
    [Space(15)]
    public RectTransform ScrollBar;

    float _spacing;
    int _padding;

    public int ElementsInARow;

    RectTransform rectTrans;
    float scrollViewHeight;
    public float ScrollViewHeight { get { return scrollViewHeight; } }

    [Header("X is Top, Y is Bottom")]
    public Vector2 AdditionalPixelTopAndBottomPadding;

    void CalcScaling() {

        RectTransform rt = transform as RectTransform;
        float width = rt.rect.width;
        if (ScrollBar) width -= ScrollBar.rect.width;
        float spacing = Spacing * width;
        float padding = Padding * width;

        // RectOffset takes whole pixels, so padding is rounded up while spacing stays a float.
        _padding = Mathf.CeilToInt(padding);
        // For example, width 1000, Spacing 0.01, Padding 0.05 and 4 per row give spacing 10,
        // padding 50 and 1000 - 130 = 870 left, so cells are 217.5 wide and 239.25 high at ratio
        // 1.1.
        float restscaler = (width) - ((spacing * (ElementsInARow - 1)) + (_padding * 2));

        constraintCount = ElementsInARow;
        float cellWidth = restscaler / ElementsInARow;
        
        cellSize = new Vector2(cellWidth, cellWidth * HeightRatio);
        this.spacing = new Vector2(spacing, spacing);
        this.padding = new RectOffset(_padding, _padding, _padding + Mathf.FloorToInt(AdditionalPixelTopAndBottomPadding.x), _padding + Mathf.FloorToInt(AdditionalPixelTopAndBottomPadding.y));
    }

    public float GetElementCenter(int idx) {
        RectTransform rt = transform as RectTransform;
        float height = rt.rect.height - padding.bottom;
        // Integer division gives the row, e.g. idx 5 with 4 columns is row 1.
        int row = idx / constraintCount;
        return height / row;
    }

    public float GetElementCenterNormalized(int idx) {
        RectTransform rt = transform as RectTransform;
        // Height is split by the row steps from childCount - 1, e.g. 9 children, 4 columns and
        // height 400 give 200 per row, so idx 5 returns 0.5.
        float topOffset = rt.rect.height / ((transform.childCount - 1) / constraintCount);

        float height = Mathf.Floor(idx / constraintCount) * topOffset;

        float outputNormalized = height / rt.rect.height;
        return outputNormalized;
    }
    float getHeight(){
        RectTransform rt = transform as RectTransform;
        return rt.rect.height;
    }
    protected override void OnRectTransformDimensionsChange() {
        base.OnRectTransformDimensionsChange();
        
        // Runs after the base handler, then SetDirty asks for a new layout with the new sizes, and
        // the current height is stored.
        CalcScaling();
        SetDirty();
        scrollViewHeight = getHeight();
    }
}
