/*
 * Serves as the scene-wide anchor for objective UI. The last instance to run Start becomes the
 * static I, its children are the in-game objective widgets, and it maps objective type names to
 * sprites. Unity cannot serialize a dictionary, so the map is flattened into two parallel lists
 * before serialization and rebuilt from them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ObjectiveAnchorUI : MonoBehaviour, ISerializationCallbackReceiver
{
	public ObjectiveUIBase ObjectiveUI;

	public Sprite FallBackObjectiveSprite;

	private Dictionary<string, Sprite> sprites;

	[HideInInspector]
	public List<Sprite> enumObjects = new List<Sprite>();

	[HideInInspector]
	public List<string> enumNames = new List<string>();

	private static ObjectiveAnchorUI _instance;

	public Dictionary<string, Sprite> Sprites
	{
		get
		{
			return sprites;
		}
		set
		{
			sprites = value;
		}
	}

	public static ObjectiveAnchorUI I
	{
		get
		{
			return _instance;
		}
		set
		{
			_instance = value;
		}
	}

	private void Start()
	{
		_instance = this;
	}

	public void ClearObjectiveIngameUIs()
	{
		if (base.transform.childCount == 0)
		{
			return;
		}
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < base.transform.childCount; i++)
		{
			list.Add(base.transform.GetChild(i));
		}
		list.ForEach(delegate(Transform o)
		{
			UnityEngine.Object.Destroy(o.gameObject);
		});
	}

	public Sprite GetObjectiveSprite(ObjectiveBase.OBJECTIVE_TYPE type)
	{
		Sprite value = null;
		// Keys are enum names, so SHIFT_UP looks up "SHIFT_UP", and any type without an entry gets
		// FallBackObjectiveSprite.
		if (!Sprites.TryGetValue(type.ToString(), out value))
		{
			value = FallBackObjectiveSprite;
		}
		return value;
	}

	public void OnBeforeSerialize()
	{
		enumObjects.Clear();
		enumNames.Clear();
		foreach (KeyValuePair<string, Sprite> sprite in sprites)
		{
			enumNames.Add(sprite.Key);
			enumObjects.Add(sprite.Value);
		}
	}

	public void OnAfterDeserialize()
	{
		sprites = new Dictionary<string, Sprite>();
		// Only pairs up to the shorter list's length are restored, and names must be unique
		// because Dictionary.Add throws on a repeated key.
		for (int i = 0; i != Math.Min(enumNames.Count, enumObjects.Count); i++)
		{
			sprites.Add(enumNames[i], enumObjects[i]);
		}
	}
}
