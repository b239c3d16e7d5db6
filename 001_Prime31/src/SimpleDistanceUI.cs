using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the distance text that the scene hands over, in DistanceFormat.
/// </summary>
public class SimpleDistanceUI : MonoBehaviour
{
	public Text DistanceText;
	public string DistanceFormat = "{0}m";

	public void UpdateText(string distance)
	{
		if (DistanceText)
			DistanceText.text = string.Format(DistanceFormat, distance);
	}
}
