using UnityEngine;

public partial class GameUIOutOfFuelPanel
{
	/// <summary>
	/// Shows or hides the ad button and the close button; hidden while an ad is showing.
	/// </summary>
	public virtual void SetButtons(bool on)
	{
		if (ButtonAddFuelWithAds)
			ButtonAddFuelWithAds.SetActive(on);
		if (TitleCloseButton)
			TitleCloseButton.SetActive(on);
	}
}
