/*
 * Fills a pre-race objective row once with the type's sprite and the translated PreScreenFormat
 * showing current and goal amounts. Widgets left unassigned are skipped.
 */
using UnityEngine;

public class ObjectiveElementPreScreen : ObjectiveElementBase
{
	public override void Setup(ObjectiveBase objB)
	{
		if ((bool)ObjectiveSprite)
		{
			ObjectiveSprite.sprite = ObjectiveAnchorUI.I.GetObjectiveSprite(objB.GetObjectiveType());
		}
		if ((bool)ObjectiveText)
		{
			ObjectiveText.text = string.Format(Translation.Translate(objB.PreScreenFormat), objB.GetObjectiveCurrentAmount(), objB.GetObjectiveGoalAmount());
		}
	}
}
