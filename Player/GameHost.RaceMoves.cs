using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race's buy-more-moves dialog, as the first scene holds it: an inactive panel with its texts, the
/// buy and give-up buttons, and the orbs' group that it fades in.
/// </summary>
public static partial class GameHost
{
	static partial void AddMoreMovesParts(GameObject ui)
	{
		var go = Panel("BuyMoreMovesDialog", ui);
		var dialog = go.AddComponent<BuyMoreMovesDialog>();
		dialog.MoveTheGoalText = Make("GoalText", go.transform).AddComponent<Text>();
		dialog.MoveCountCostText = Make("Cost", go.transform).AddComponent<Text>();
		dialog.SecondsRemaining = Make("SecondsRemaining", go.transform).AddComponent<Text>();
		var orbs = Make("Orbs", go.transform);
		orbs.AddComponent<CanvasGroup>();
		dialog.ToggleOrbsGroup = orbs.AddComponent<UIGroupFader>();
		MakeButton("BuyButton", go.transform, dialog.BuyMoreMoves);
		MakeButton("GiveUpButton", go.transform, dialog.IGiveUp);
		ui.GetComponent<UIHelper>().BuyMoreMovesDialog = dialog;
	}
}
