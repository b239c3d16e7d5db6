using System;
using UnityEngine;

/// <summary>
/// A rival driver's name and licence plate, as CarRaceVisuals hands them to a rival car.
/// </summary>
[Serializable]
public class Rival
{
	public string name;
	public GameObject plate;
}
