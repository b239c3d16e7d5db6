/*
 * Snaps a vertical ScrollRect to the nearest item after a drag. OnBeginDrag stops any running snap
 * and records the start position. OnEndDrag records the drag distance and starts centeringRoutine.
 * That routine waits for the fling to drop to CaptureVelocity and keeps it moving at that speed.
 * It then waits until the position passes the nearest slot in the travel direction and eases to
 * that slot along CenteringCurve.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(ScrollRect))]
public class ScrollSnap : MonoBehaviour {
	public AnimationCurve CenteringCurve;
	[Range(0.0f, 1.0f)]
	public float StartingPosition = 1.0f;
	public float CaptureVelocity = 1500;
	public float CenterDeviation = 0.01f;

	ScrollRect scrollRect;
	// Start is called before the first frame update
	void Start() {
		if (scrollRect == null) {
			scrollRect = GetComponentInChildren<ScrollRect>();
		}
		if (scrollRect) {
			scrollRect.verticalNormalizedPosition = StartingPosition;
		}
	}

	float startPos;
	float scrolPos;
	float distance;
	/// <summary>
	/// Position 1 maps to index 0; for example, 5 children at position 0.25 give round(4 * 0.75) =
	/// 3.
	/// </summary>
	public int GetPositionIndex() {
		return Mathf.Clamp(Mathf.RoundToInt((scrollRect.content.childCount - 1) * (1 - scrollRect.verticalNormalizedPosition)), 0, scrollRect.content.childCount - 1);
	}

	Coroutine cRoutine;

	IEnumerator centeringRoutine() {
		// Evaluate receives elapsed seconds, so the last key's time sets how long the final ease
		// lasts.
		var blendLength = CenteringCurve.keys[CenteringCurve.length-1].time;
		var direction = Mathf.Sign(scrollRect.velocity.y);


		var slotPos = CenterDeviation;
		var landPos = 0.0f;
		var trimPos = 0.0f;
        var lastPos = 0.0f;

		while (CaptureVelocity < Mathf.Abs(scrollRect.velocity.y)) {			
			lastPos = scrollRect.verticalNormalizedPosition;
			if (lastPos > 1.0f || lastPos < 0.0f) {
				break;
			}
			yield return null;
		}

		if (Mathf.Abs(scrollRect.velocity.y) < CaptureVelocity) {
			var v = scrollRect.velocity;
			v.y = CaptureVelocity * direction;
			scrollRect.velocity = v;
		}

		int childCount = 0;

		foreach (Transform t in scrollRect.content.transform) {
			if (t.gameObject.activeSelf) {
				++childCount;
			}
		}
		// Half a slot in normalized units; 4 active children give 0.125, and the slot is picked
		// from a position shifted that far against the travel direction.
		trimPos = 1.0f / (childCount * 2);

		while (Mathf.Abs(scrollRect.velocity.y) > 0.0f) {
			lastPos = scrollRect.verticalNormalizedPosition - (trimPos * direction);
			var index = Mathf.Round((childCount - 1) * lastPos);
			// With one or no active child, the target is position 0.
			landPos = childCount <= 1 ? 0.0f : Mathf.Clamp01((1.0f / (childCount - 1)) * index);
			if (direction > 0 && lastPos <= landPos) {
				break;
			}
			if (direction < 0 && lastPos >= landPos) {
				break;
			}
			yield return null;
		}

		lastPos = scrollRect.verticalNormalizedPosition;
		// Only drags longer than a tenth of trimPos wait for the position to overshoot the slot by
		// CenterDeviation before easing back.
		if (distance > trimPos/10) {
			while (Mathf.Abs(scrollRect.velocity.y) > 0.0f) {
				lastPos = scrollRect.verticalNormalizedPosition;
				if (direction > 0 && lastPos <= landPos - slotPos) {
					break;
				}
				if (direction < 0 && lastPos >= landPos + slotPos) {
					break;
				}
				yield return null;
			}
		}

		var duration = 0.0f;
		while (duration < blendLength) {
			duration += Time.deltaTime;
			scrollRect.verticalNormalizedPosition = Mathf.Lerp(lastPos, landPos, CenteringCurve.Evaluate(duration));
			yield return new WaitForEndOfFrame();
		}
	}

	public void OnBeginDrag() {
		if (cRoutine != null) {
			StopCoroutine(cRoutine);
		}
		startPos = scrollRect.verticalNormalizedPosition;
	}

    public void OnEndDrag() {
		if (cRoutine != null) {
			StopCoroutine(cRoutine);
		}
		scrolPos = scrollRect.verticalNormalizedPosition;
		distance = Mathf.Abs(startPos - scrolPos);
		cRoutine = StartCoroutine(centeringRoutine());
	}
}
