using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a tooltip when pressed. Its text comes from OnGetTooltipTranslation, asked each time, so
/// it can hold a countdown.
/// </summary>
public class TooltipCaller : MonoBehaviour
{
	public Func<string> OnGetTooltipTranslation;

	public GameObject Tooltip;
	public Text TooltipText;

	public void ShowTooltip()
	{
		if (TooltipText && OnGetTooltipTranslation != null)
			TooltipText.text = OnGetTooltipTranslation();

		if (Tooltip)
			Tooltip.SetActive(true);
	}
}
