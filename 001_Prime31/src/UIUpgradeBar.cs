using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Upgrade bar of three fills drawn over each other, each a share (0..1) of the whole bar: what the
/// object has now, what the next step adds, and what all the upgrades reach.
/// </summary>
public class UIUpgradeBar : MonoBehaviour {

	public Image CurrentFill;
	public Image NextFill;
	public Image MaxFill;

	public void ChangeValues(float current, float next, float max) {
		if (CurrentFill)
			CurrentFill.fillAmount = Mathf.Clamp01(current);
		if (NextFill)
			NextFill.fillAmount = Mathf.Clamp01(next);
		if (MaxFill)
			MaxFill.fillAmount = Mathf.Clamp01(max);
	}
}
