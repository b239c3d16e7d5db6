/*
 * Shows an objective on the pre-screen panel and keeps its text in the current language by
 * re-running setTexts whenever the language changes while enabled.
 */
using UnityEngine;

public class ObjectiveElementPreScreenPanel : ObjectiveElementBase
{
	private ObjectiveBase myObj;

	private void OnEnable()
	{
		Translation.LanguageWasChanged += setTexts;
	}

	private void OnDisable()
	{
		Translation.LanguageWasChanged -= setTexts;
	}

	public override void Setup(ObjectiveBase objB)
	{
		if ((bool)ObjectiveSprite)
		{
			ObjectiveSprite.sprite = ObjectiveAnchorUI.I.GetObjectiveSprite(objB.GetObjectiveType());
		}
		myObj = objB;
		setTexts();
	}

	private void setTexts()
	{
		// Expects Setup to have stored myObj before this runs.
		if ((bool)ObjectiveText)
		{
			ObjectiveText.text = string.Format(Translation.Translate(myObj.PreScreenPanelFormat), myObj.GetObjectiveCurrentAmount(), myObj.GetObjectiveGoalAmount());
		}
	}
}
