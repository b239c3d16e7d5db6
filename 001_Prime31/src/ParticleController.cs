/*
 * Moves the particles of a ParticleSystem toward a target point in screen space, and can remove
 * the object once the effect ends. A public StartEmiter stores the emit count, lifetime and
 * destroy flag, then starts WaitTimer. After the wait, the private StartEmiter sizes the reach
 * radius and speed factor from the screen, starts LifeTimer and emits. MoveTowards then pulls live
 * particles to the target every LateUpdate until all of them are in range. StopEmiter runs on
 * lifetime expiry, when every particle has arrived, on a game state change or on app pause; it
 * fires the callbacks and may destroy the object.
 */
using UnityEngine;
using System.Collections;
using System;

public class ParticleController : MonoBehaviour
{
    public delegate void Action();
    public delegate void Action<T1>(T1 a1);
    /// <summary>
    /// When set, this runs on every read of targetPosition, so a followed Transform's current
    /// position is recomputed at each read, including several times per particle per frame.
    /// </summary>
    private Action setTargetTransform;
    private Action setOriginTransform;
    public Action<ParticleController> OnParticleReachedTarget;
    public Action<ParticleController> OnParticleAmountChanged;
    public Action OnParticleEmiterStop;
    /// <summary>
    /// Evaluated at elapsedTime seconds to give the multiplier t used in speed mode.
    /// </summary>
    public AnimationCurve magnetOverTime;
    [Range(0, 1000)]
    public float speedOfParticles;
    public enum State { Disabled, Enabled }
    public State onVariableSpeed;
    /// <summary>
    /// Enabled selects fixed-duration travel; otherwise speed mode runs when speedOfParticles is
    /// nonzero.
    /// </summary>
    public State onTargetDuration;
    [Tooltip("Enter the value in seconds!")]
    public float durationToTarget;
    private bool isDestruction;
    private float lifeTime;
    private Vector3 targetPositionVal;
    private Vector3 originPositionVal;
    private Camera particleCamera;
    private GameObject particleCanvas;
    private ParticleSystem particleEmiter;
    private int numberOfEmit;
    private int targetAmount;
    /// <summary>
    /// Reach radius in screen units, set to Screen.width * 0.041666668, e.g. 1080 wide gives 45.
    /// </summary>
    private float maximumDistance;
    /// <summary>
    /// Screen.height / 1024, e.g. 2048 high gives 2, which scales speedOfParticles.
    /// </summary>
    private float heightFactor;
    private float elapsedTime;
    private bool isMoveTowards;
    private bool isControlling;
    /// <summary>
    /// The getter's lambda writes back through the setter, not the getter, so reading does not
    /// recurse.
    /// </summary>
    private Vector3 targetPosition
    {
        get
        {
            if (setTargetTransform != null)
                setTargetTransform();
            return targetPositionVal;
        }
        set { targetPositionVal = value; }
    }
    private Vector3 originPosition
    {
        get
        {
            if (setOriginTransform != null)
                setOriginTransform();
            return originPositionVal;
        }
        set { originPositionVal = value; }
    }

    public ParticleSystem ParticleEmiter { get { return particleEmiter; } }
    public bool IsInstantiated { get { return particleCanvas != null; } }
    public int TargetAmount { get { return targetAmount; } set { targetAmount = value; } }

    private long startTick;
    private void Awake()
    {
        particleEmiter = GetComponent<ParticleSystem>();
    }

    private void OnEnable()
    {
        // OnDisable removes this handler so the event no longer calls a disabled emitter.
        Delegator.I.OnGameStateChanged += StopEmiter;
    }

    private void OnDisable()
    {
        Delegator.I.OnGameStateChanged -= StopEmiter;
    }

    /// <summary>
    /// Runs after every Update, so movement uses target positions that were changed during Update
    /// in this frame.
    /// </summary>
    private void LateUpdate()
    {
        MoveTowards();
    }

    private void OnApplicationPause(bool pause)
    {
        StopEmiter();
    }

    /// <summary>
    /// Can run several times, from LifeTimer, from reaching the target, from a state change or from
    /// a pause. The object is destroyed only if the last StartEmiter call passed aDestroy as true;
    /// isDestruction is false before any start.
    /// </summary>
    public void StopEmiter()
    {
        particleEmiter.Stop();
        if (OnParticleEmiterStop != null)
            OnParticleEmiterStop();

        if (OnParticleAmountChanged != null)
            OnParticleAmountChanged(this);

        QuitEmiter(isDestruction);
    }

    public void QuitEmiter(bool aValue = true)
    {
        if (this.gameObject != null)
        {
            if (aValue == true)
            {
                Destroy(this.gameObject);
            }
        }
    }

    /// <summary>
    /// Stores a lambda and converts nothing now; the target's world position is projected anew on
    /// each read of targetPosition.
    /// </summary>
    public void SetTargetWorldPosition(Transform target)
    {
        setTargetTransform = () =>
        {
            SetTargetLocalPosition(WorldToLocal(target.position));
        };
        isMoveTowards = true;
    }

    /// <summary>
    /// The lambda stores the origin's converted position as the origin and runs once immediately;
    /// it never sets isMoveTowards.
    /// </summary>
    public void SetOriginWorldPosition(Transform origin)
    {
        // Every run of this lambda also moves this transform to the converted point.
        setOriginTransform = () =>
        {
            SetOriginLocalPosition(WorldToLocal(origin.position));
        };
        setOriginTransform();
    }

    /// <summary>
    /// Converts once, so later movement of the source is not followed.
    /// </summary>
    public void SetTargetWorldPosition(Vector3 aPosition)
    {
        SetTargetLocalPosition(WorldToLocal(aPosition));
    }

    public void SetOriginWorldPosition(Vector3 aPosition)
    {
        SetOriginLocalPosition(WorldToLocal(aPosition));
    }

    /// <summary>
    /// Follows the Transform's raw position with no camera projection.
    /// </summary>
    public void SetTargetLocalPosition(Transform target)
    {
        setTargetTransform = () =>
        {
            targetPosition = target.position;
        };
        isMoveTowards = true;
    }

    public void SetOriginLocalPosition(Transform origin)
    {
        setOriginTransform = () =>
        {
            originPosition = origin.position;
            transform.position = origin.position;
        };
        setOriginTransform();
    }

    public void SetTargetLocalPosition(Vector3 aPosition)
    {
        targetPosition = aPosition;
        isMoveTowards = true;
    }

    public void SetOriginLocalPosition(Vector3 aPosition)
    {
        originPosition = aPosition;
        transform.position = aPosition;
    }

    public void SetLocalParticleCamera(Camera aCamera)
    {
        particleCamera = aCamera;
    }

    public void SetLocalParticleCanvas(GameObject aCanvas)
    {
        // worldPositionStays false keeps the local values under the canvas, and being last sibling
        // makes it render above its UI siblings.
        transform.SetParent(aCanvas.transform, false);
        transform.SetAsLastSibling();
        particleCanvas = aCanvas;
    }

    /// <summary>
    /// Projects to screen pixels and sets z to 0. On a 1920x1080 screen, a point at the view center
    /// gives (960, 540, 0). Without a camera, every point maps to zero.
    /// </summary>
    private Vector3 WorldToLocal(Vector3 aWorldPosition)
    {
        if (particleCamera != null)
        {
            Vector3 tmpPosition = particleCamera.WorldToScreenPoint(aWorldPosition);
            tmpPosition.z = Vector3.zero.z;
            return tmpPosition;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Acts only after the private StartEmiter has enabled control, a target has been set, and
    /// particles are alive. It allocates an array sized to the current particle count each frame.
    /// </summary>
    private void MoveTowards()
    {
        if (isControlling)
        {
            if (isMoveTowards)
            {
                if (particleEmiter.particleCount > 0)
                {
                    elapsedTime += Time.deltaTime;
                    float t = magnetOverTime.Evaluate(elapsedTime);

                    ParticleSystem.Particle[] particles;
                    particles = new ParticleSystem.Particle[particleEmiter.particleCount];

                    int liveParticles = particleEmiter.GetParticles(particles);
                    int reachedCount = 0;

                    for (var i = 0; i < liveParticles; i++)
                    {
                        // Speed mode. With speed 500 and heightFactor 1.5, desireSpeed is 750, or
                        // 750 plus remainingLifetime when variable speed is on. With t 0.5 and
                        // deltaTime 0.02, the particle moves 7.5 units this frame.
                        if (onTargetDuration.Equals(State.Disabled) && Mathf.Abs(speedOfParticles) > 0)
                        {
                            bool variableSpeed = onVariableSpeed.Equals(State.Enabled);
                            Vector3 direction = (targetPosition - particles[i].position).normalized;
                            float variable = (particles[i].remainingLifetime + speedOfParticles * heightFactor);
                            float desireSpeed = !variableSpeed ? (speedOfParticles * heightFactor) : variable;

                            particles[i].position += direction * desireSpeed * t * Time.deltaTime;
                        }
                        else if (onTargetDuration.Equals(State.Enabled) && Mathf.Abs(durationToTarget) > 0)
                        {
                            // Duration mode spreads the remaining distance over the remaining
                            // time. For a distance of 300, a duration of 2 and 1.5 elapsed, the
                            // rate is 600 per second, so one step at 0.02 is 12.
                            // Vector3.MoveTowards does not pass the target.
                            float distance = Vector3.Distance(particles[i].position, targetPosition);
                            float desireSpeed = (distance / (durationToTarget - elapsedTime)) * Time.deltaTime;
                            particles[i].position = Vector3.MoveTowards(particles[i].position, targetPosition, desireSpeed);
                        }

                        // Arrived particles are hidden by size 0, not removed. reachedCount covers
                        // this frame only, so the emitter stops only when every live particle is
                        // in range in the same frame.
                        if (Vector3.Distance(targetPosition, particles[i].position) <= maximumDistance)
                        {
                            reachedCount++;
                            particles[i].startSize = 0;

                            if (reachedCount >= liveParticles)
                            {
                                isControlling = false;
                                StopEmiter();
                            }
                        }

                        // Writes the whole array, with the updates made so far, back to the system
                        // on each iteration.
                        particleEmiter.SetParticles(particles, liveParticles);
                    }

                    // Fires once per particle counted in range this frame; a particle that stays
                    // in range can be counted again on later frames.
                    for (int i = 0; i < reachedCount; i++)
                    {
                        if (OnParticleReachedTarget != null)
                            OnParticleReachedTarget(this);

                        if (OnParticleAmountChanged != null)
                            OnParticleAmountChanged(this);
                    }
                }
            }
        }
    }

    public void StartEmiter(float aWaitTime = 0f, float aLifeTime = 10f, bool aDestroy = true)
    {
        if (particleEmiter != null)
        {
            numberOfEmit = 0;
            isDestruction = aDestroy;
            // LifeTimer starts only after the wait and itself runs wait plus life. With a wait of
            // 1 and a life of 10, the stop comes 12 real seconds after this call.
            lifeTime = aWaitTime + aLifeTime;
            StartCoroutine(WaitTimer(aWaitTime, aLifeTime, aDestroy));
        }
    }

    /// <summary>
    /// A count above zero emits one burst of that many particles instead of playing the system.
    /// </summary>
    public void StartEmiter(int aNumberOfEmit, float aWaitTime = 0f, float aLifeTime = 10f, bool aDestroy = true)
    {
        if (particleEmiter != null)
        {
            isDestruction = aDestroy;
            numberOfEmit = aNumberOfEmit;
            lifeTime = aWaitTime + aLifeTime;
            StartCoroutine(WaitTimer(aWaitTime, aLifeTime, aDestroy));
        }
    }

    private void StartEmiter()
    {
        // Stops first, reads the screen size at start time, and enables control only after
        // emitting.
        particleEmiter.Stop();
        startTick = DataMaster.UtcNow.Ticks;
        maximumDistance = 0.041666668f * Screen.width;
        heightFactor = Screen.height / 1024f;
        StartCoroutine(LifeTimer(lifeTime));
        EmitParticles(numberOfEmit);
        isControlling = true;
        elapsedTime = 0;
        SetAsLast(true);
    }

    private void EmitParticles(int aNumberOfEmit)
    {
        if (particleEmiter != null)
        {
            // Zero or below plays the system by its own emission settings; a positive count emits
            // that many at once.
            if (aNumberOfEmit <= 0)
                particleEmiter.Play();
            else if (aNumberOfEmit > 0)
                particleEmiter.Emit(aNumberOfEmit);
        }
    }

    private void SetAsLast(bool aValue)
    {
        if (this.gameObject != null)
        {
            if (aValue == true)
            {
                transform.SetAsLastSibling();
            }
        }
    }

    IEnumerator LifeTimer(float aLifeTime)
    {
        // Real time, so Time.timeScale does not slow or pause the countdown.
        yield return new WaitForSecondsRealtime(aLifeTime);
        StopEmiter();
    }
    IEnumerator WaitTimer(float aWaitTime, float aLifeTime, bool aDestroy)
    {
        // Stopped at once, so nothing emits during the wait.
        particleEmiter.Stop();
        yield return new WaitForSecondsRealtime(aWaitTime);
        StartEmiter();
    }
}
