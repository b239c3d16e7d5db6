/*
 * Writes an upper-cased name into the Text on the same GameObject, if it has one.
 */
using UnityEngine;
using UnityEngine.UI;

public class RivalCarVisualPlate : MonoBehaviour 
{
	private void SetPlateName (string s)
	{
		Text t = GetComponent<Text>();
		if(t != null)
		{
			t.text = s.ToUpper();
		}
	}
}
