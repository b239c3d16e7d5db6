using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The "+amount" text that pops over a collected mission reward and goes away after lifeTime seconds.
/// </summary>
public class RewardText : MonoBehaviour
{
	public Text text;
	public float lifeTime = 1.5f;

	public void ShowText(string aText)
	{
		if (text == null)
			text = GetComponentInChildren<Text>();
		if (text != null)
			text.text = aText;

		gameObject.SetActive(true);
		Destroy(gameObject, lifeTime);
	}
}
