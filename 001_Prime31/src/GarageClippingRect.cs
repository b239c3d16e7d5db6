/*
 * Publishes, as a singleton, a rectangle derived from two anchor fractions, in
 * reference-resolution units centred on the origin.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(CanvasScaler))]
public class GarageClippingRect : MonoBehaviour {
	private static GarageClippingRect _instance;

	public static GarageClippingRect I {
		get {
			return _instance;
		}
	}
	public Vector2 AnchorMin;
	public Vector2 AnchorMax;
	private CanvasScaler scaler;
	public Rect CalculatedRect;

	// Use this for initialization
	void Awake() {
		_instance = this;
		scaler = GetComponent<CanvasScaler>();

		Rect newRect = new Rect();
		float widthHalf = scaler.referenceResolution.x / 2f;
		float heightHalf = scaler.referenceResolution.y / 2f;

		// With reference 1920x1080, AnchorMin (0,0) gives (-960,-540) and AnchorMax (1,1) gives
		// (960,540).
		newRect.min = new Vector2(AnchorMin.x * scaler.referenceResolution.x - widthHalf, AnchorMin.y * scaler.referenceResolution.y - heightHalf);
		newRect.max = new Vector2(AnchorMax.x * scaler.referenceResolution.x - widthHalf, AnchorMax.y * scaler.referenceResolution.y - heightHalf);
		CalculatedRect = newRect;
	}
}
