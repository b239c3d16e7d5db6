using UnityEngine;
using System;

[Serializable]
public class BoatLevelData : TimedLevelData {

    /// <summary>
    /// The rate of water falling out
    /// </summary>
    [Header("Boat Level")]
    public AnimationCurve WaterFillRate;

    [Header("Object Spawning")]
    /// <summary>
    /// The rate of how far the boat has to travel in order to spawn lines.
    /// </summary>
	public AnimationCurve LineRateByDistance;

    /// <summary>
    /// The rate of spawning, over the course of the race.
    /// </summary>
    public AnimationCurve SpawnRateByDistance;

    /// <summary>
    /// The rate of spawning coins, over the course of the race.
    /// </summary>
    public AnimationCurve CoinRateByDistance;

    /// <summary>
    /// The interval of spawning coins, over the course of the race.
    /// </summary>
    public AnimationCurve CoinInterval;

    /// <summary>
    /// Scaled by the bailed count in DecreaseWater, so bailing 3 at 0.1 lowers the target level by
    /// 0.3, never below zero.
    /// </summary>
    public float WaterReducedByBucket = 0.1f;

    [Header("Boat behavior")]
    public float BoatMaxSpeed = 30f;
    public float BoatAcceleration = 5f;
}
