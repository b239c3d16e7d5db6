/*
 * Base for an objective UI row whose subclasses fill these shared widgets in Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ObjectiveElementBase : MonoBehaviour
{
	public Text ObjectiveText;

	public Image ObjectiveSprite;

	public GameObject FailureObject;

	public GameObject CompletedObject;

	public abstract void Setup(ObjectiveBase objective);
}
