/*
 * Carries one race's outcome as public, serializable fields with no logic of its own.
 */
using System;

[Serializable]
public class RaceResultData
{
	
	public int place;
	
	public string placeText;
	
	public int level;
	
	public string levelName;
	
	public bool newCar;
	
	public int reward;
	
	public RaceResultData()
	{
	}
	
}
