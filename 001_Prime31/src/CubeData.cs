using System;
using UnityEngine;

/// <summary>
/// A basic cube of a scene: its prefab, how often it is drawn and the tag it is matched by.
/// </summary>
[Serializable]
public class CubeData
{
	public GameObject BasicCubePrefab;
	public int Weight;
	public string TagName;
}
