using UnityEngine;

/// <summary>
/// The in-race view of the running objectives: one element per objective under the objective
/// anchor, set up again whenever its value changes.
/// </summary>
public class ObjectiveUIBase : MonoBehaviour
{
	public ObjectiveElementBase ElementPrefab;

	public virtual void LoadObjectiveUI(ObjectiveBase objective)
	{
		if (!ElementPrefab)
			return;

		ObjectiveElementBase element = Instantiate(ElementPrefab, ObjectiveAnchorUI.I.transform, false);
		element.Setup(objective);
		objective.OnValueChanged += value =>
		{
			if (element)
				element.Setup(objective);
		};
	}
}
