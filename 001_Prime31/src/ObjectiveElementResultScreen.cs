/*
 * Fills a result-screen row with the sprite and the translated ResultScreenFormat text, then shows
 * either the completed or the failure marker according to Completed().
 */
using UnityEngine;

public class ObjectiveElementResultScreen : ObjectiveElementBase
{
	public override void Setup(ObjectiveBase objB)
	{
		if ((bool)ObjectiveSprite)
		{
			ObjectiveSprite.sprite = ObjectiveAnchorUI.I.GetObjectiveSprite(objB.GetObjectiveType());
		}
		if ((bool)ObjectiveText)
		{
			ObjectiveText.text = string.Format(Translation.Translate(objB.ResultScreenFormat), objB.GetObjectiveCurrentAmount(), objB.GetObjectiveGoalAmount());
		}
		if ((bool)CompletedObject)
		{
			CompletedObject.SetActive(objB.Completed());
		}
		if ((bool)FailureObject)
		{
			FailureObject.SetActive(!objB.Completed());
		}
	}
}
