/*
 * Cuts a rectangular hole into a full-screen overlay. The four public anchor values position the
 * hole's RectTransform in normalized parent space, and four background panels are then anchored to
 * cover the areas above, below, left and right of it. All of this is applied once in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialMask : MonoBehaviour {
	private Vector2 maskHoleAnchorMin = new Vector2(0f, 0f);
		private Vector2 maskHoleAnchorMax = new Vector2(0f, 0f);

	private RectTransform maskHoleRectTransform;

	private RectTransform maskBackgroundTopRectTransform;
	private RectTransform maskBackgroundBottomRectTransform;
	private RectTransform maskBackgroundLeftRectTransform;
	private RectTransform maskBackgroundRightRectTransform;
	public GameObject maskBackgroundTop;
	public GameObject maskBackgroundBottom;
	public GameObject maskBackgroundLeft;
	public GameObject maskBackgroundRight;

	/// <summary>
	/// Normalized 0 to 1 fractions of the parent; the panels tile the area around the hole only
	/// when left ≤ right and bottom ≤ top.
	/// </summary>
	public float maskAnchorTop;
	public float maskAnchorBottom;
	public float maskAnchorLeft;
	public float maskAnchorRight;

	// Use this for initialization
	void Start () {
		maskHoleRectTransform = gameObject.GetComponent<RectTransform> ();

		maskBackgroundTopRectTransform = maskBackgroundTop.GetComponent<RectTransform> ();
		maskBackgroundBottomRectTransform = maskBackgroundBottom.GetComponent<RectTransform> ();
		maskBackgroundLeftRectTransform = maskBackgroundLeft.GetComponent<RectTransform> ();
		maskBackgroundRightRectTransform = maskBackgroundRight.GetComponent<RectTransform> ();


		//Set the new anchor points for the mask so that the size is set correctly
		maskHoleAnchorMin = new Vector2 (maskAnchorLeft, maskAnchorBottom);
		maskHoleAnchorMax = new Vector2 (maskAnchorRight, maskAnchorTop);
		maskHoleRectTransform.anchorMin = maskHoleAnchorMin;
		maskHoleRectTransform.anchorMax = maskHoleAnchorMax;

		//Set the new background anchor points so that the alpha covers the rest of the screen
		SetMaskBackgrounds (); 

	}

	void Update () {
	
	}

	void LateUpdate () {
	}

	/// <summary>
	/// Reads the hole's current anchors back into the public fields, the inverse of what Start
	/// applies.
	/// </summary>
	void GetMaskHoleAnchors () {
		maskAnchorTop = maskHoleRectTransform.anchorMax.y;
		maskAnchorBottom = maskHoleRectTransform.anchorMin.y;
		maskAnchorLeft = maskHoleRectTransform.anchorMin.x;
		maskAnchorRight = maskHoleRectTransform.anchorMax.x;
	}

	/// <summary>
	/// Example: for left 0.2, right 0.8, bottom 0.3 and top 0.6, the top panel spans y 0.6 to 1 and
	/// the bottom panel y 0 to 0.3, both at full width. The side panels span x 0 to 0.2 and x 0.8
	/// to 1 within y 0.3 to 0.6, so no area is covered twice.
	/// </summary>
	void SetMaskBackgrounds () {
		maskBackgroundTopRectTransform.anchorMin = new Vector2 (0, maskAnchorTop);
		maskBackgroundTopRectTransform.anchorMax = new Vector2 (1, 1);

		maskBackgroundBottomRectTransform.anchorMin = new Vector2 (0, 0);
		maskBackgroundBottomRectTransform.anchorMax = new Vector2 (1, maskAnchorBottom);

		maskBackgroundLeftRectTransform.anchorMin = new Vector2 (0, maskAnchorBottom);
		maskBackgroundLeftRectTransform.anchorMax = new Vector2 (maskAnchorLeft, maskAnchorTop);

		maskBackgroundRightRectTransform.anchorMin = new Vector2 (maskAnchorRight, maskAnchorBottom);
		maskBackgroundRightRectTransform.anchorMax = new Vector2 (1, maskAnchorTop);
	}
}
