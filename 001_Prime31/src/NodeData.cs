using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One campaign level as the map node and the campaign data keep it.
/// </summary>
[Serializable]
public class NodeData
{
	public int LevelNumber;
	/// <summary>Translation key, formatted with the level number.</summary>
	public string LevelName;
	public LevelScenes MapType;
	/// <summary>Level numbers that finishing this level unlocks.</summary>
	public List<int> UnlockLevels = new List<int>();
	public int DefaultNextLevelIndex;
	public RaceLevelDesign Design;

	/// <summary>
	/// Level number of the "next race" level; 0 (the map) when this level unlocks nothing.
	/// </summary>
	public int GetDefaultNextLevel()
	{
		if (UnlockLevels == null || UnlockLevels.Count == 0)
			return 0;
		return UnlockLevels[Mathf.Clamp(DefaultNextLevelIndex, 0, UnlockLevels.Count - 1)];
	}

	public static implicit operator bool(NodeData node)
	{
		return node != null;
	}
}
