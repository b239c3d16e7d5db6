/*
 * Pairs a reward type with the prefab and particle ID used to show it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class RewardPrefabType
{
	public RewardType _RewardType;
	public HighscoreRewardElement Prefab;
	public string ShurikenParticleID;
}
