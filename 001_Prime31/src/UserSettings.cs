/*
 * Serializable volume settings, each limited to 0–1 in the inspector.
 */
using UnityEngine;

/// <summary>
/// User settings.
/// </summary>
[System.Serializable]
public class UserSettings : BaseData
{
	[Range(0,1)]
	public float MusicVolume = 0.8f;
	
	[Range(0,1)]
	public float SFXVolume = 0.8f;
}
