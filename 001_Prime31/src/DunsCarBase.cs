/*
 * Shared base for the race car: holds the rigidbody, tuning data, PID, speed and heading state,
 * and race statistics. Start spawns the selected car model through Setup and sets its force from
 * performance. OnEnable links StartEvent to the scene. Stop works out a constant deceleration and
 * runs a coroutine that brakes to zero while the PID straightens the heading. OutputLog prints the
 * totals.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// CSharpController implementation of the DunsfoldTemplate MonoBehaviour class.
/// Contains character movement values and functions
/// Created on 11 / 06 / 2019.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public abstract class DunsCarBase : MonoBehaviour
{
    protected bool started;
    protected float breakDeceleration;

    protected Rigidbody rigid;

    public CarControllerData ControllerData;
    public PID MyPID;

    #region Recordings
    public float RecordSpeed { get; set; }
    public float RecordAvgSpeed { get; set; }
    public float RecordAccelCubesPicked { get; set; }
    public float RecordTimeSpentAccelerating { get; set; }
    public float totalTime { get; set; }
    #endregion

    #region Local Variables
    protected float curTurnRate;
    protected float yAxisRotation;
    protected float carForce;
    protected float curVelocity;
    #endregion

    /// <summary>
    /// Example: 20 m/s × 3.6 = 72 km/h.
    /// </summary>
    public const float MPS = 3.6f;  // multiplier for cvelocity in meters/second -> kmph
    
    /// <summary>
    /// Gives the initial push
    /// </summary>
    public abstract void StartEvent();

    /// <summary>
    /// Cleared when braking starts.
    /// </summary>
    protected bool racing = true;

    #region Instantiate parameters
    [Header("Object spawning")]
    public Vector3 CarPosOffset = Vector3.zero;
    public Vector3 CarRotationEulers = Vector3.zero;
    #endregion

    #region Output constans
    protected string outputColor = "#66FF66FF";
    #endregion

    #region PID Inform
    protected void SetupPID()
    {
        MyPID = new PID(ControllerData.TurningController);
    }
    #endregion

    #region Mono methods
    protected virtual void Start()
    {
        #region Physics initialization
        rigid = gameObject.GetComponent<Rigidbody>();
        rigid.centerOfMass = Vector3.zero;
        #endregion
        Setup();
    }

    /// <summary>
    /// A null or empty id uses the player's selected car and its performance; otherwise both come
    /// from carid. The preview prefab is spawned as a child and placed with CarPosOffset and
    /// CarRotationEulers.
    /// </summary>
    public virtual void Setup(string carid = null)
    {
        int carperf;
        GameObject ob;
        if (string.IsNullOrEmpty(carid))
        {
            carperf = DataMaster.I.GetCarPerformance();
            ob = GameObject.Instantiate(
                Delegator.I.TryGetCarContainer().GetCarPreview(
                    DataMaster.I.CurrentPlayer.SelectedCarID
                    ),
                    transform,
                    false);
        }
        else
        {
            carperf = DataMaster.I.GetCarPerformance(carid);
            ob = GameObject.Instantiate(
                Delegator.I.TryGetCarContainer().GetCarPreview(carid),
                transform,
                false);
        }
        
        ob.transform.localPosition = CarPosOffset;
        ob.transform.localRotation = Quaternion.Euler(CarRotationEulers);
        carForce = ControllerData.AccelForceByPerformance.Evaluate(carperf);
    }

    protected virtual void OnEnable()
    {
        DunsfoldScene.StartEvent += StartEvent;
    }

    protected virtual void OnDisable()
    {
        DunsfoldScene.StartEvent -= StartEvent;
    }
    #endregion

    public virtual float GetResistance()
    {
        return ControllerData.AirResistanceBySpeed.Evaluate(curVelocity);
    }

    /// <summary>
    /// Same per-step formula as thrust, with carForce scaled by magnitude: 0.5 halves the force
    /// before resistance is subtracted.
    /// </summary>
    public virtual float GetForce(float magnitude = 1)
    {
        return ((magnitude * carForce * ControllerData.AccelEffiencyByVelocity.Evaluate(curVelocity) - GetResistance()) / ControllerData.BaseCarWeight) * Time.fixedDeltaTime;
    }

    protected virtual void OutputLog()
    {
        // totalTime holds the StartEvent timestamp and becomes a duration only on the first call
        // after it.
        totalTime = Time.time - totalTime;
        Debug.Log(string.Format("<color={0}>Total time @ {1}s</color>", outputColor, totalTime.ToString("F2")));
        Debug.Log(string.Format("<color={0}>Max speed @ {1}km/h</color>", outputColor, (RecordSpeed * MPS).ToString("F2")));
        // RecordAvgSpeed is a sum of per-step speeds. Example: 500 steps at 20 m/s with step 0.02
        // over 10 s gives 10000 × 0.02 / 10 = 20 m/s, which is 72 km/h.
        Debug.Log(string.Format("<color={0}>Avg speed @ {1}km/h</color>", outputColor, (RecordAvgSpeed / totalTime * MPS * Time.fixedDeltaTime).ToString("F2")));
        Debug.Log(string.Format("<color={0}>Cubes picked @ {1}</color>", outputColor, Mathf.RoundToInt(RecordAccelCubesPicked)
            ));
        Debug.Log(string.Format("<color={0}>Total acceleration time @ {1}s</color>", outputColor, RecordTimeSpentAccelerating.ToString("F2")));
    }

    public virtual void Stop()
    {
        // Chosen to reach zero in BrakeTime: 30 m/s with BrakeTime 2 gives -15 m/s².
        breakDeceleration = -curVelocity / ControllerData.BrakeTime;
        StartCoroutine(RaceOverHitTheBreaks());
    }

    protected virtual IEnumerator RaceOverHitTheBreaks()
    {
        racing = false;
        float breakTime = 0f;
        // Runs until speed reaches zero or below; the velocity is zeroed afterwards so no reverse
        // speed is left over.
        while (curVelocity > 0f)
        {
            breakTime += Time.fixedDeltaTime;

            curVelocity += breakDeceleration * Time.fixedDeltaTime;
            rigid.velocity = transform.forward * curVelocity;
            rigid.angularVelocity = Vector3.MoveTowards(rigid.angularVelocity, Vector3.zero, ControllerData.BrakeTime * Time.fixedDeltaTime);

            // The PID steers the heading back toward 0, more weakly at low speed through the
            // velocity curve. Once the heading is near 0, the last rate keeps applying.
            if (!Mathf.Approximately(yAxisRotation, 0f))
            {
                curTurnRate =
                    MyPID.GetOutput(-yAxisRotation,
                    Time.fixedDeltaTime) * ControllerData.PidTurnVelocity * ControllerData.TurnVelocityByCarVelocity.Evaluate(curVelocity);
            }
            yAxisRotation += curTurnRate * Time.fixedDeltaTime;
            yAxisRotation = Mathf.Clamp(yAxisRotation, -ControllerData.TurnRotationAngleCap, ControllerData.TurnRotationAngleCap);
            transform.localRotation = Quaternion.Euler(new Vector3(0f, yAxisRotation, 0f));

            // Waits for the next physics step so each pass matches one fixedDeltaTime.
            yield return new WaitForFixedUpdate();
        }

        Debug.Log(breakTime);

        rigid.velocity = Vector3.zero;
    }
}
