/*
 * Inspector-serializable race level settings extending BaseLevelData: hazard chance and prefab
 * name pairs, race length and moves, rival entries and rival block distance bounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RaceLevelData : BaseLevelData
{
	[Header("Place Hazard prefabs in Recources/Race/Hazards/ folder, and just give name of the prefab here")]
	public float HazardChance;
	public HazardObjects[] HazardPrefabs;
	public int AmountOfColourPicsForBonusCube = 20;
	public int RaceLength = 150;
	public int RaceMoves = 10;
	/// <summary>
	/// Starts as three null strings, so three entries exist before any are set.
	/// </summary>
	public List<string> RivalCount = new List<string>(new string[3]);
	public float RivalBlockMinDistance = 3;
	public float RivalBlockMaxDistance = 6.5f;
}
[Serializable]
public class HazardObjects
{
	public string HazardCubePrefabResourceName;
	public string HazardVisualPrefabResourceName;
}
