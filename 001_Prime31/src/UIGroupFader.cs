using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a UI group in on SetOn, in real time so that a paused game still shows it.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class UIGroupFader : MonoBehaviour
{
	public float FadeTime = 0.3f;

	public void SetOn()
	{
		gameObject.SetActive(true);
		StartCoroutine(fadeIn(GetComponent<CanvasGroup>()));
	}

	IEnumerator fadeIn(CanvasGroup group)
	{
		group.interactable = true;
		group.blocksRaycasts = true;
		for (float t = 0f; t < FadeTime; t += Time.unscaledDeltaTime)
		{
			group.alpha = t / FadeTime;
			yield return null;
		}
		group.alpha = 1f;
	}
}
