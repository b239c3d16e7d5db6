using UnityEngine;

[CreateAssetMenu(fileName = "New CarControllerData.asset", menuName = "Burnout/New Controller Data")]
public class CarControllerData : ScriptableObject
{
    public PID TurningController;

    [Header("Auto correction if you enter slowdown triggers")]
    public bool AutoCorrectFromGrassWithPID = false;

    [Header("Turning")]
    public float MaxTurnVelocity = 30;

    public float TurnVelocity = 2;

    /// <summary>
    /// Below this velocity the cars will start effectively turning slower. Used to smooth out the race finish.
    /// </summary>
    public float LowestVelocityTurnEffectRangeMS = 5.5f;

    /// <summary>
    /// Turn velocity from 360 angle and 4 seconds to 360 angle and 0.4 seconds.
    /// We want the velocity to be high if the raycast detects a nearby obstacle.
    /// </summary>
    public float TurnRotationAngleCap = 30;

    /// <summary>
    /// Velocity cycles between 2 and max steeringVelocity. If raycast hits obstacle, velocity is maximized. 
    /// Goes faster as the car's velocity increases and turns slower as the played picks up more cubes.
    /// </summary>
    public AnimationCurve TurnVelocityByCarVelocity = new AnimationCurve();

    public AnimationCurve TurnTimeByCubesPicked = new AnimationCurve();


    [Header("Rotation correction towards the race direction")]
    /// <summary>
    /// Speed of rotation correction towards the forward. Normal turning has priority.
    /// </summary>
    public float CorrectionVelocity = 2f;

    /// <summary>
    /// Rotation correction is larger when the angle away from race direction is grater.
    /// </summary>
    public float AngleToSmoothForward = 10;

    /// <summary>
    /// Damp the rotation correction by speed over time so that it's not too fast.
    /// After the rotation is corrected by AngleToSmoothForward then the whole process is over 1 second.
    /// </summary>
    public Vector2 NormalizedSmoothDamp = new Vector2(0.8f, 1);


    /// <summary>
    /// Values below were tuned for 2000 kg cars; BaseCarWeight is the reference weight.
    /// </summary>
    [Header("Speeds - baseline was 2000KG per car")]
    /// <summary>
    /// For each weight gram relative to base
    /// </summary>
    public float BaseCarWeight = 2000;

    /// <summary>
    /// Share of the driving force used at idle, e.g. 0.25 is a quarter.
    /// </summary>
    public float IdleForceRatio = 0.25f;

    /// <summary>
    /// Acceleration force is higher if car weight is lower.
    /// </summary>
    public AnimationCurve AccelForceByPerformance = new AnimationCurve();

    /// <summary>
    /// Relative efficiencty of acceleration depending on velocity.
    /// </summary>
    public AnimationCurve AccelEffiencyByVelocity = new AnimationCurve();

    public AnimationCurve AirResistanceBySpeed = new AnimationCurve();

    // Actually controls acceleration over time and also boost
    public AnimationCurve AccelerationTimeByCubesPicked = new AnimationCurve();

    public float BrakeTime = 2f;

    /// <summary>
    /// Starting speed; the MS suffix elsewhere suggests metres per second, where 27.7 is about 100
    /// km/h.
    /// </summary>
    public float InitialVelocity = 27.7f;

    [Header("Le PID")]
    public float PidTurnVelocity = 15;

    /// <summary>
    /// Angle at which automatic PID correction toward the race direction applies.
    /// </summary>
    public float AutoCorrectAngle = 35;
}
