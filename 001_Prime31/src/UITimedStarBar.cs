using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A time bar with stars: the fill shows the time left, and star i stays lit while the time used
/// is under StarTargetTimes[i]. The array is kept by reference, so later changes to it count.
/// </summary>
public class UITimedStarBar : MonoBehaviour
{
	public Image Fill;
	public GameObject[] Stars;

	private float[] starTimes;
	private Func<float> getTimeLeft;

	/// <summary>
	/// timeLeft gives the seconds left; the full bar is the longest of the star times.
	/// </summary>
	public void Setup(float[] starTargetTimes, Func<float> timeLeft)
	{
		starTimes = starTargetTimes;
		getTimeLeft = timeLeft;
	}

	void Update()
	{
		if (starTimes == null || starTimes.Length == 0 || getTimeLeft == null)
			return;

		float max = Mathf.Max(starTimes);
		float left = getTimeLeft();

		if (Fill && 0 < max)
			Fill.fillAmount = Mathf.Clamp01(left / max);

		if (Stars == null)
			return;

		for (int i = 0; i < Stars.Length && i < starTimes.Length; i++)
		{
			if (Stars[i])
				Stars[i].SetActive(max - left < starTimes[i]);
		}
	}
}
