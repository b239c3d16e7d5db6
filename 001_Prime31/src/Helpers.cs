using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Shared helpers: arrays to and from JSON through JsonUtility, the largest element of a list, the
/// device's OS version and the deadlock test of the cube board.
/// </summary>
public static class Helpers
{
	/// <summary>
	/// JsonUtility reads and writes objects only, so arrays travel in this wrapper:
	/// {"Items":["{...}","{...}"]}. Each item is the JSON of one element written with its runtime
	/// type, so subclass fields survive and the element can be rebuilt as the type it names.
	/// </summary>
	[Serializable]
	class JSONArray
	{
		public string[] Items;
	}

	/// <summary>
	/// Reads only the type name that challenges and scores store about themselves.
	/// </summary>
	[Serializable]
	class JSONObjectType
	{
		public string OBJECT_TYPE;
	}

	public static string ArrayToJSON<T>(T[] array)
	{
		var wrapper = new JSONArray { Items = new string[array.Length] };
		for (int i = 0; i < array.Length; i++)
		{
			wrapper.Items[i] = JsonUtility.ToJson(array[i]);
		}
		return JsonUtility.ToJson(wrapper);
	}

	public static T[] JSONToArray<T>(string json)
	{
		return Array.ConvertAll(JSONToArray(json, typeof(T)), o => (T)o);
	}

	/// <summary>
	/// Each element is read as type; an element that names its own subclass (IJSONSubClass) is read
	/// again as that subclass, so a HighscoreBase array gives back the Highscore kinds it was made of.
	/// </summary>
	public static object[] JSONToArray(string json, Type type)
	{
		string[] items = readItems(json);
		var result = new object[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			object element = JsonUtility.FromJson(items[i], type);
			var sub = element as IJSONSubClass;
			if (sub != null)
			{
				Type subType = sub.ObjectTypeToType();
				if (subType != null && subType != type && type.IsAssignableFrom(subType))
					element = JsonUtility.FromJson(items[i], subType);
			}
			result[i] = element;
		}
		return result;
	}

	/// <summary>
	/// ScriptableObjects cannot be made by JsonUtility.FromJson, so each element is created as the
	/// class its OBJECT_TYPE names (T itself when it names none) and then filled from its JSON.
	/// </summary>
	public static T[] JSONToScriptableArray<T>(string json) where T : ScriptableObject
	{
		string[] items = readItems(json);
		var result = new T[items.Length];
		for (int i = 0; i < items.Length; i++)
		{
			string typeName = JsonUtility.FromJson<JSONObjectType>(items[i]).OBJECT_TYPE;
			Type type = string.IsNullOrEmpty(typeName) ? null : Type.GetType(typeName);
			if (type == null || !typeof(T).IsAssignableFrom(type))
				type = typeof(T);

			var element = (T)ScriptableObject.CreateInstance(type);
			JsonUtility.FromJsonOverwrite(items[i], element);
			result[i] = element;
		}
		return result;
	}

	static string[] readItems(string json)
	{
		var wrapper = string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<JSONArray>(json);
		return wrapper != null && wrapper.Items != null ? wrapper.Items : new string[0];
	}

	/// <summary>
	/// The element with the largest key; the first of equals wins, and an empty list gives default.
	/// </summary>
	public static T MaxElement<T, TKey>(IEnumerable<T> list, Func<T, TKey> key) where TKey : IComparable<TKey>
	{
		T best = default(T);
		bool found = false;
		foreach (T element in list)
		{
			if (!found || key(element).CompareTo(key(best)) > 0)
			{
				best = element;
				found = true;
			}
		}
		return best;
	}

	/// <summary>
	/// The first version number in SystemInfo.operatingSystem, e.g. "iOS 10.3.1" gives 10.3.1 and
	/// "Android OS 9 / API-28" gives 9.0; 0.0 when it holds none.
	/// </summary>
	public static Version OSVersion
	{
		get
		{
			Match m = Regex.Match(SystemInfo.operatingSystem ?? string.Empty, @"\d+(\.\d+){0,3}");
			if (!m.Success)
				return new Version(0, 0);
			return new Version(m.Value.Contains(".") ? m.Value : m.Value + ".0");
		}
	}

	static readonly string[] wildcardTags = { "stig", "Bomb", "Coin" };
	static readonly string[] unpickableTags = { "Untagged", "Blocker", "MovingBlocker", "Wall", "CancelArea" };

	/// <summary>
	/// True when no chain can be picked on the board: a chain runs through side or diagonal
	/// neighbours, keeps one colour (tag), may take special pieces (stig, Bomb, Coin) as any colour,
	/// and must be at least the level's MinSelectionCount long. Cells are indexed x + y * gridX.
	/// </summary>
	public static bool DeadlockCheck(List<GameObject> cells, int gridX, int gridY)
	{
		int minCount = Game.I != null && Game.I.lvl != null ? Game.I.lvl.MinSelectionCount : Level.defMinSelectionCount;
		int count = Mathf.Min(cells.Count, gridX * gridY);
		var used = new bool[count];

		for (int i = 0; i < count; i++)
		{
			if (isPickable(cells[i]) && hasChain(cells, gridX, count, i, colourOf(cells[i], string.Empty), used, 1, minCount))
				return false;
		}
		return true;
	}

	static bool hasChain(List<GameObject> cells, int gridX, int count, int index, string colour, bool[] used, int length, int minCount)
	{
		if (length >= minCount)
			return true;

		used[index] = true;
		int x = index % gridX;
		bool found = false;

		for (int dy = -1; dy <= 1 && !found; dy++)
		{
			for (int dx = -1; dx <= 1 && !found; dx++)
			{
				int next = index + dx + dy * gridX;
				if ((dx == 0 && dy == 0) || x + dx < 0 || x + dx >= gridX || next < 0 || next >= count || used[next])
					continue;

				GameObject cell = cells[next];
				if (!isPickable(cell) || (colour != string.Empty && !isWildcard(cell) && cell.tag != colour))
					continue;

				found = hasChain(cells, gridX, count, next, colourOf(cell, colour), used, length + 1, minCount);
			}
		}

		used[index] = false;
		return found;
	}

	static bool isWildcard(GameObject cell)
	{
		return Array.IndexOf(wildcardTags, cell.tag) >= 0;
	}

	static bool isPickable(GameObject cell)
	{
		return cell != null && Array.IndexOf(unpickableTags, cell.tag) < 0;
	}

	/// <summary>
	/// A chain's colour is fixed by its first normal piece; special pieces leave it as it was.
	/// </summary>
	static string colourOf(GameObject cell, string colour)
	{
		return colour == string.Empty && !isWildcard(cell) ? cell.tag : colour;
	}
}
