/*
 * Car that always moves along its own forward axis at a scalar speed. FixedUpdate reads the
 * rigidbody speed, applies registered DunsfoldCarEvent slowdowns, turns, adds acceleration or idle
 * thrust and writes the velocity back. Scene Steer and Accelerate events set turn and acceleration
 * timers. When there is no steering, a PID brings the heading back to straight or, while slowed,
 * angles it back toward local x zero. The nested Gears class maps speed to an engine gear and
 * pitch through MasterAudio, and Stop freezes that pitch before braking.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using DarkTonic.MasterAudio;

/// <summary>
/// CSharpController implementation ++ of the DunsfoldTemplate MonoBehaviour class.
/// Contains character movement values and functions
/// Created on 11 / 06 / 2019.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class DunsCar : DunsCarBase
{
    [System.Serializable]
    public class Gear
    {
        public string VariationName;
        public float MinPitch = 1f;
        public float MaxPitch = 3f;

        /// <summary>
        /// Linear and unclamped: MinPitch 1 and MaxPitch 3 give 2 at 0.5, 0.8 at -0.1 and 3.4 at
        /// 1.2.
        /// </summary>
        public float GetPitch(float normalizedTime)
        {
            return Mathf.LerpUnclamped(MinPitch, MaxPitch, normalizedTime); // normalizedTime can be negative
        }
    }

    /// <summary>
    /// Splits the speed range 0 to MaxSpeed into equal gearStep bands, one per Gear, and drives the
    /// engine sound from the band the speed falls in.
    /// </summary>
    [System.Serializable]
    public class Gears
    {
        public List<Gear> GearsL = new List<Gear>();

        /// <summary>
        /// Out-of-range reads return null instead of throwing; out-of-range writes are logged and
        /// ignored.
        /// </summary>
        public Gear this[int index]
        {
            get
            {
                if (index < 0 || GearsL == null || index >= GearsL.Count) return null;
                return GearsL[index];
            }
            set
            {
                if (index < 0 || GearsL == null || index >= GearsL.Count) { Debug.LogError("Index out of range @ " + index + " & " + GearsL.Count); return; }
                GearsL[index] = value;
            }
        }

        [SoundGroup]
        public string GearsSound;
        [SoundGroup]
        public string IdleSound;

        public float MaxSpeed;

        private int currentGear;
        private float gearStep;

        public float GearSwitchFallThreshold = 0.05f;

        public float IdleSoundVolume = 1f;

        public float FadeOutTime = 1f;

        #region OrbCountPitches
        public bool UseOrbCountPitches;

        public int BigSwipeCount = 8;
        public float OrbCountPitchBlendSpeed = 5f;
        Coroutine orbPckRtn;

        public AnimationCurve SmallOrbPickCountEnginePitchCurve;
        public AnimationCurve OrbPickCountEnginePitchCurve;

        public float AdditionalOrbCountPitch { get; set; }
        public float CurrentOrbCountPitch { get; set; }
        #endregion

        public int Count()
        {
            return GearsL.Count;
        }

        bool soundIsPlaying = true;

        /// <summary>
        /// Called every frame with the car speed. Example: MaxSpeed 60 with four gears gives
        /// gearStep 15, so speed 37 gives newGear 2 and, while currentGear is 2, normalizedTime
        /// 37/15 - 2 ≈ 0.47.
        /// </summary>
        public void UpdateSound(float velocity)
        {
            if (!soundIsPlaying) return;

            // detect gear
            int newGear = Mathf.FloorToInt(velocity / gearStep);
            // check bounds
            newGear = Mathf.Clamp(newGear, 0, Count() - 1);
            // normalized time in gear
            float normalizedTime = velocity / gearStep - (float)currentGear;

            // if race is over
            if (raceOver)
            {
                // Lerp clamps the ratio to 0..1, so pitch falls from the value frozen by RaceOver
                // toward the end gear's MinPitch as speed goes from endVelocity to zero.
                normalizedTime = Mathf.Lerp(0f, endPitch, velocity / endVelocity);
                // change pitch in case the game continues
                MasterAudio.ChangeVariationPitch(GearsSound, false, this[endGear].VariationName, this[endGear].GetPitch(normalizedTime));
            }
            else // if not
            {
                // Downshifting waits until speed is GearSwitchFallThreshold of a band below the
                // current gear, which stops flicker at a boundary. Example: gearStep 15, gear 2,
                // threshold 0.05 means speed must fall below 29.25. Upshifts happen as soon as the
                // band rises.
                if (newGear < currentGear && normalizedTime < -GearSwitchFallThreshold) // have to downshift
                {
                    // The orb pitch bonus starts from zero on every gear change.
                    CurrentOrbCountPitch = 0f;
                    currentGear = newGear;
                    MasterAudio.PlaySound(GearsSound, 1f, this[currentGear].GetPitch(normalizedTime), 0f, this[currentGear].VariationName);
                }
                else if (newGear > currentGear) // have to upshift
                {
                    CurrentOrbCountPitch = 0f;
                    currentGear = newGear;
                    MasterAudio.PlaySound(GearsSound, 1f, this[currentGear].GetPitch(normalizedTime), 0f, this[currentGear].VariationName);
                }
            }

            if (UseOrbCountPitches)
            {
                // The applied bonus moves toward AdditionalOrbCountPitch at a fixed 5 units per
                // second.
                CurrentOrbCountPitch = Mathf.MoveTowards(CurrentOrbCountPitch, AdditionalOrbCountPitch, 5f * Time.deltaTime);
            }
            if (!raceOver)
                MasterAudio.ChangeVariationPitch(GearsSound, false, this[currentGear].VariationName, this[currentGear].GetPitch(normalizedTime + CurrentOrbCountPitch));
        }
        
        /// <summary>
        /// Runs on gameplay start. It sets the band width (MaxSpeed / gear count, e.g. 60 / 4 =
        /// 15), starts the current gear's sound at its MinPitch and turns updates back on after
        /// StopSound.
        /// </summary>
        public void Init()
        {
            if (GearsL == null) return;

            CurrentOrbCountPitch = 0f;
            gearStep = MaxSpeed / Count();
            MasterAudio.PlaySound(GearsSound, 1f, this[currentGear].MinPitch, 0f, this[currentGear].VariationName);
            soundIsPlaying = true;
        }
        // Race over
        bool raceOver;
        int endGear;
        float endPitch;
        float endVelocity;

        /// <summary>
        /// Stores the gear and the position within it at race end for the race-over branch of
        /// UpdateSound. Afterwards no gear changes are played.
        /// </summary>
        public void RaceOver(float velocity)
        {
            endGear = currentGear;
            endPitch = velocity / gearStep - (float)currentGear;
            endVelocity = velocity;
            raceOver = true;
        }

        public void PlayIdleSound()
        {
            MasterAudio.PlaySound(IdleSound, IdleSoundVolume);
        }

        public void StopIdleSound()
        {
            MasterAudio.FadeOutAllOfSound(IdleSound, FadeOutTime);
        }

        /// <summary>
        /// Clearing soundIsPlaying makes UpdateSound return early until Init runs again.
        /// </summary>
        public void StopSound()
        {
            if (soundIsPlaying)
                MasterAudio.FadeOutAllOfSound(GearsSound, FadeOutTime);
            soundIsPlaying = false;
        }

        /// <summary>
        /// Any running pitch routine is stopped first, so only one curve drives the bonus at a
        /// time. Counts up to BigSwipeCount use the small curve: with 8, eight orbs use the small
        /// curve and nine the big one. The given MonoBehaviour hosts the coroutine because Gears is
        /// not one.
        /// </summary>
        public void OrbCountPitch(int orbs, MonoBehaviour mono)
        {
            if (orbPckRtn != null)
            {
                mono.StopCoroutine(orbPckRtn);
            }

            if (orbs <= BigSwipeCount)
            {
                orbPckRtn = mono.StartCoroutine(orbPickPitchRoutine(orbs, SmallOrbPickCountEnginePitchCurve));
            }
            else
            {
                orbPckRtn = mono.StartCoroutine(orbPickPitchRoutine(orbs, OrbPickCountEnginePitchCurve));
            }
        }

        /// <summary>
        /// Samples the curve, scaled by the current gear's MinPitch, until the time of the curve's
        /// last key has passed. The bonus follows the curve upward only while it rises and downward
        /// only while it falls. As a result, a higher value left by an earlier pick stays until the
        /// new curve drops below it.
        /// </summary>
        IEnumerator orbPickPitchRoutine(int orbCount, AnimationCurve curve)
        {
            int lastKeyIdx = curve.keys.Length - 1;
            float routineEndTime = curve.keys[lastKeyIdx].time + Time.time;
            float startTime = Time.time;

            float lastSample = this[currentGear].MinPitch * curve.Evaluate(0f);
            while (Time.time < routineEndTime)
            {
                yield return null;

                float nextSample = this[currentGear].MinPitch * curve.Evaluate(Time.time - startTime);
                bool rising = lastSample < nextSample;

                if (rising && AdditionalOrbCountPitch < nextSample)
                {
                    AdditionalOrbCountPitch = nextSample;
                }
                else if (!rising && AdditionalOrbCountPitch > nextSample)
                {
                    AdditionalOrbCountPitch = nextSample;
                }

                lastSample = nextSample;
            }
        }
    }
    
    public Gears MyGears;

    [SoundGroup]
    public string EngineIdle;

    public int CarPerformance { get; set; }
    public List<DunsfoldCarEvent> mechEvents { get; set; }

    public float AdditiveVelRes { get; set; }
    public float ConstantVelRes { get; set; }

    protected const float turnTreshold = 0.05f;
    protected float turnTime;
    protected float carAccelTime;

    DunsfoldScene.IFollowCarPEmitter IFCPE;
    /// <summary>
    /// Setting a new effect disables the old emitter and attaches the new one to this car; null
    /// just clears it.
    /// </summary>
    public DunsfoldScene.IFollowCarPEmitter SlowDEffect
    {
        get
        {
            return IFCPE;
        }
        set
        {
            if (IFCPE != null) IFCPE.DisableEmitter();
            IFCPE = value;
            if (IFCPE != null) IFCPE.EnableEmitter(transform);
        }
    }

    bool slowDownAutoCorrect;

    #region Mono methods
    /// <summary>
    /// Each subscription here is removed in OnDisable, so a disabled car gets no steering,
    /// acceleration or gear-sound start.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        DunsfoldScene.Steer += Steer;
        DunsfoldScene.Accelerate += Accelerate;

        Delegator.I.OnGameplayStart += MyGears.Init;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        DunsfoldScene.Steer -= Steer;
        DunsfoldScene.Accelerate -= Accelerate;

        Delegator.I.OnGameplayStart -= MyGears.Init;

    }

    /// <summary>
    /// Replaces the base Start without calling it, so no car model is spawned here and Setup has to
    /// be called separately. The PID is built before Turn can use it.
    /// </summary>
    protected override void Start()
    {
        #region PID initialization
        SetupPID();
        #endregion
        mechEvents = new List<DunsfoldCarEvent>();
        #region Physics initialization
        rigid = gameObject.GetComponent<Rigidbody>();
        rigid.centerOfMass = Vector3.zero;
        #endregion
    }

    public override void Setup(string carid = null)
    {
        base.Setup(carid);
    }

    /// <summary>
    /// Works like the base Setup but takes performance from the caller instead of DataMaster. A
    /// null or empty id spawns the player's selected car.
    /// </summary>
    public virtual void Setup(string carid, int carPerf)
    {
        CarPerformance = carPerf;

        GameObject ob;
        if (string.IsNullOrEmpty(carid))
        {
            ob = GameObject.Instantiate(
                Delegator.I.TryGetCarContainer().GetCarPreview(
                    DataMaster.I.CurrentPlayer.SelectedCarID
                    ),
                    transform,
                    false);
        }
        else
        {
            ob = GameObject.Instantiate(
                Delegator.I.TryGetCarContainer().GetCarPreview(carid),
                transform,
                false);
        }
        
        ob.transform.localPosition = CarPosOffset;
        ob.transform.localRotation = Quaternion.Euler(CarRotationEulers);
        // carForce from the performance curve is the thrust that AddVelocity scales.
        carForce = ControllerData.AccelForceByPerformance.Evaluate(carPerf);
    }

    /// <summary>
    /// FixedUpdate also needs racing, which is already true until braking.
    /// </summary>
    public override void StartEvent()
    {
        Debug.Log("Car started. Kappa");
        started = true;
        // min velocity for starting
        curVelocity = ControllerData.InitialVelocity;

        // Holds the start timestamp; OutputLog later turns it into elapsed seconds.
        totalTime = Time.time;
    }

    private void Update()
    {
        // reference in case it was put up too early
        if (MyGears != null)
        {
            MyGears.UpdateSound(curVelocity);
        }
    }

    #endregion

    /// <summary>
    /// Speed is re-read from the rigidbody, so pushes from collisions feed back in before thrust is
    /// added.
    /// </summary>
    private void FixedUpdate()
    {
        // check bool(s)
        if (!started || !racing) return;

        // velocity bs
        curVelocity = rigid.velocity.magnitude;
        // Events run before Turn and AddVelocity so that the resistance and the auto-correct flag
        // are current for this step.
        DoEvents();

        Turn();
        // velocity
        curVelocity += AddVelocity();
        // Writing velocity along transform.forward drops any sideways component, so the car only
        // ever moves where it faces.
        rigid.velocity = transform.forward * curVelocity;

        // save max
        if (RecordSpeed < curVelocity) RecordSpeed = curVelocity;

        // save sum
        RecordAvgSpeed += curVelocity;
    }

    /// <summary>
    /// Freezes the engine pitch at the current speed, then base.Stop starts braking and OutputLog
    /// prints the results.
    /// </summary>
    public override void Stop()
    {
        MyGears.RaceOver(curVelocity);
        racing = false;

        base.Stop();

        OutputLog();
    }

    #region CAR LOGIC
    /// <summary>
    /// Returns one physics step's speed change: (force × efficiency at current speed − resistance)
    /// / weight × fixedDeltaTime. Full carForce applies while acceleration time remains, otherwise
    /// IdleForceRatio × carForce. Example: force 2000, efficiency 1, resistance 500, weight 1000
    /// and step 0.02 give 1.5 × 0.02 = 0.03 m/s. The result is negative when resistance wins.
    /// </summary>
    public float AddVelocity()
    {
        // if acceleration -> add thrust
        if (carAccelTime > 0f)
        {
            // crumbling acceleration
            if (carAccelTime > 0f)
            {
                // Drains one physics step per call, so 0.5 s of acceleration lasts 25 steps at
                // 0.02.
                carAccelTime -= Time.fixedDeltaTime;
            }

            return ((carForce * ControllerData.AccelEffiencyByVelocity.Evaluate(curVelocity) - GetResistance()) / ControllerData.BaseCarWeight) * Time.fixedDeltaTime;
        }
        // if no accel -> idle
        return ((ControllerData.IdleForceRatio * carForce * ControllerData.AccelEffiencyByVelocity.Evaluate(curVelocity) - GetResistance()) / ControllerData.BaseCarWeight) * Time.fixedDeltaTime;
    }

    /// <summary>
    /// Only the larger event resistance is added to air drag, so slowdowns don't stack: additive 3
    /// and constant 5 add 5.
    /// </summary>
    public override float GetResistance()
    {
        return ControllerData.AirResistanceBySpeed.Evaluate(curVelocity) + ((AdditiveVelRes > ConstantVelRes) ? AdditiveVelRes : ConstantVelRes);
    }

    /// <summary>
    /// yAxisRotation is the signed angle of forward from world +z, positive toward +x. While
    /// turnTime is outside ±turnTreshold, the turn rate ramps in that direction and turnTime counts
    /// toward zero. Inside that range, the PID sets the rate.
    /// </summary>
    void Turn()
    {
        // reset angular vel
        rigid.angularVelocity = Vector3.zero;

        // velocity rotation function
        yAxisRotation = Vector3.Angle(transform.forward, Vector3.forward) * Mathf.Sign(Vector3.Dot(transform.forward, Vector3.right));

        if (turnTime > turnTreshold)
        {
            curTurnRate += ControllerData.TurnVelocity * ControllerData.TurnVelocityByCarVelocity.Evaluate(curVelocity) * Time.fixedDeltaTime;
            // In FixedUpdate, Time.deltaTime equals the fixed step, so turnTime drains one step
            // per call.
            turnTime -= Time.deltaTime;
        }
        else if (turnTime < -turnTreshold)
        {
            curTurnRate -= ControllerData.TurnVelocity * ControllerData.TurnVelocityByCarVelocity.Evaluate(curVelocity) * Time.fixedDeltaTime;
            turnTime += Time.deltaTime;
        }
        else if (slowDownAutoCorrect)
        {
            // Example: local x 2 with AutoCorrectAngle 10 targets -10°, heading back toward x 0.
            float _x = -Mathf.Sign(transform.localPosition.x) * ControllerData.AutoCorrectAngle;
            curTurnRate = MyPID.GetOutput(Mathf.DeltaAngle(yAxisRotation, _x), Time.fixedDeltaTime) * ControllerData.PidTurnVelocity;
        }
        else // its 0
        {
            curTurnRate = MyPID.GetOutput(Mathf.DeltaAngle(yAxisRotation, 0f), Time.fixedDeltaTime) * ControllerData.PidTurnVelocity;
        }

        // Caps the rate at MaxTurnVelocity and scales it down at low speed: with a range of 10,
        // speed 5 halves it and speed 0 stops turning.
        curTurnRate = Mathf.Clamp(
            curTurnRate,
            -ControllerData.MaxTurnVelocity,
            ControllerData.MaxTurnVelocity
            ) * Mathf.Clamp(curVelocity / ControllerData.LowestVelocityTurnEffectRangeMS, 0f, 1f);

        yAxisRotation += curTurnRate * Time.fixedDeltaTime;

        // Caps the heading at ±TurnRotationAngleCap degrees.
        yAxisRotation = Mathf.Clamp(yAxisRotation, -ControllerData.TurnRotationAngleCap, ControllerData.TurnRotationAngleCap);

        // rotate
        transform.localRotation = Quaternion.Euler(0f, yAxisRotation, 0f);
    }

    /// <summary>
    /// The curve gives the size of turnTime and amount gives its sign; each call replaces the
    /// previous value. Reversing direction zeroes the opposite turn rate, so the new turn doesn't
    /// first have to unwind the old one.
    /// </summary>
    public void Steer(float amount)
    {
        turnTime = ControllerData.TurnTimeByCubesPicked.Evaluate(Mathf.Abs(amount));
        turnTime *= Mathf.Sign(amount);

        if (turnTime > 0f && curTurnRate < 0f)
        {
            curTurnRate = 0f;
        }
        else if (turnTime < 0f && curTurnRate > 0f)
        {
            curTurnRate = 0f;
        }
    }

    /// <summary>
    /// Unlike steering, acceleration time adds up across calls and is also totalled for OutputLog.
    /// </summary>
    public void Accelerate(float amount)
    {
        RecordAccelCubesPicked += amount;
        float accelT = ControllerData.AccelerationTimeByCubesPicked.Evaluate(amount);
        carAccelTime += accelT;
        RecordTimeSpentAccelerating += accelT;
    }

    public float GetVelocity()
    {
        return curVelocity;
    }

    /// <summary>
    /// Below 1000 the z position shows whole metres (850 gives "850m"); above that it shows
    /// kilometres to one decimal (1534 gives "1.5km").
    /// </summary>
    private string DistanceTraveled()
    {
        if (transform.position.z < 1000f)
        {
            return transform.position.z.ToString("0m");
        }
        else
        {
            return (transform.position.z / 1000f).ToString("0.0km");
        }
    }
    #endregion

    /// <summary>
    /// Sets the turn rate directly; Turn still clamps it on the next step.
    /// </summary>
    public void BumperCollide(float v)
    {
        curTurnRate = v;
    }

    /// <summary>
    /// Both resistances are reset every step, so an event must re-apply them in DoEvent each step
    /// to keep slowing the car. Destroyed events compare as null and are removed in place; the
    /// index only advances past entries that stay.
    /// </summary>
    void DoEvents()
    {
        AdditiveVelRes = 0f;
        ConstantVelRes = 0f;

        // do events
        for (int i = 0; i < mechEvents.Count;)
        {
            if (mechEvents[i])
            {
                mechEvents[i].DoEvent(this);
                i++;
            }
            else
            {
                mechEvents.RemoveAt(i);
            }
        }

        // With AutoCorrectFromGrassWithPID off, slowDownAutoCorrect keeps whatever value it last
        // had.
        if (ControllerData.AutoCorrectFromGrassWithPID)
        {
            if (AdditiveVelRes > 0f || ConstantVelRes > 0f)
            {
                slowDownAutoCorrect = true;
            }
            else
            {
                slowDownAutoCorrect = false;
            }
        }
    }

    /// <summary>
    /// A duplicate registration is ignored, so each event runs at most once per step.
    /// </summary>
    public void RegisterSlowDown(DunsfoldCarEvent e)
    {
        if (!mechEvents.Contains(e))
            mechEvents.Add(e);
    }

    public void UnRegisterSlowDown(DunsfoldCarEvent e)
    {
        if (mechEvents.Contains(e))
            mechEvents.Remove(e);
    }

    /// <summary>
    /// Marks the world centre of mass, which Start moved to the object's origin.
    /// </summary>
    void OnDrawGizmos()
    {
        if (rigid)
        {
            Gizmos.color = new Color(1, 0, 0, 0.5f);
            Gizmos.DrawCube(rigid.worldCenterOfMass, Vector3.one * 0.25f);
        }

        Gizmos.color = Color.cyan;

    }
}
