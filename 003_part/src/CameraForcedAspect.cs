/*
 * Letterboxes or pillarboxes the attached camera at Awake, shrinking and centering its viewport
 * rectangle to match a fixed aspect ratio.
 */
using UnityEngine;

[System.Serializable]
public class CameraForcedAspect : MonoBehaviour
{
	// Inspector Properties
	public float newAspectRatio = 9f / 16f;

	// Use for initialization
	public virtual void Awake ()
	{
		Camera thisCamera = (Camera)GetComponent (typeof(Camera));
		float ratio = newAspectRatio / thisCamera.aspect;

		// A target wider than the screen gives ratio ≥ 1, so the height shrinks; otherwise the
		// width shrinks.
		if (ratio >= 1f) {
			ratio = 1f / ratio;
			thisCamera.rect = new Rect (0f, (1f - ratio) / 2f, 1f, ratio);
		}
		else {
			// For example, a 0.5625 target on a square screen gives width 0.5625 and x 0.21875.
			thisCamera.rect = new Rect ((1f - ratio) / 2f, 0f, ratio, 1f);
		}
		thisCamera.enabled = true;
	}
}
