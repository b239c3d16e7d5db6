using UnityEngine;

/// <summary>
/// The result screen's two views: the stars, or the list of the race's objectives (what
/// ResultHandlerRace switches between). The list is filled from the objectives that ran.
/// </summary>
public class ObjectiveResultScreen : MonoBehaviour
{
	public GameObject StarsRoot;
	public GameObject ObjectiveRoot;
	public ObjectiveElementBase ElementPrefab;

	void Start()
	{
		if (!ElementPrefab || !ObjectiveRoot || AdditionalObjectives.ActiveObjectives == null)
			return;

		foreach (ObjectiveBase o in AdditionalObjectives.ActiveObjectives)
			Instantiate(ElementPrefab, ObjectiveRoot.transform, false).Setup(o);
	}
}
