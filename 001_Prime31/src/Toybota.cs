/*
 * Drives a rigidbody boat. Initialize copies tuning values and level data from a BoatScene and
 * holds the body kinematic until Go starts physics. Each fixed step pushes the boat forward at a
 * capped speed, pushes it back toward world forward once it passes a soft angle, and spends the
 * turn time that TurnDir sets from a signed count. Each frame, Update eases the water level toward
 * a target and clamps the rotation hard. FillWater, DecreaseWater, Bounce and BounceByPoint take
 * input from outside, and ShowGameOverEffects stops the fixed-step driving and adds drag.
 */
using System;
using UnityEngine;
using DarkTonic.MasterAudio;

[RequireComponent(typeof(Rigidbody))]
public class Toybota : MonoBehaviour {

	public delegate void Action();
	public delegate void Action<T>(T t);

	public float WaterLevel { get; set; }

	public float CurrentSpeed { get; set; }

	public float WaterSmooth { get; set; }

	public float RotHardCap { get; set; }

	public float RotSoftCap { get; set; }

	public float SoftCapForce { get; set; }

	public float TurnForce { get; set; }

	public float TurnTimeMax { get; set; }

	public float RaceDistanceCap { get; set; }

	public AnimationCurve TurnTimePerCube { get; set; }

	public BoatLevelData Data {
		get { return bdata; }
	}

	public bool Started { get; set; }

	public event Action CollisionEvent;
	public event Action<float> SteerEvent;

	/// <summary>
	/// Must run before Go, since FixedUpdate reads bdata with no null check once Started is true.
	/// </summary>
	public void Initialize(BoatScene bs) {
		bdata = bs.Data;

		WaterSmooth = bs.WaterFillSmoothness;
		RotHardCap = bs.RotationHardCap;
		RotSoftCap = bs.RotationSoftCap;
		SoftCapForce = bs.RotationSoftCapForce;
		TurnForce = bs.TurnForce;
		TurnTimeMax = bs.TurnTimeMax;
		RaceDistanceCap = bs.RaceDistanceTrackerCap;
		TurnTimePerCube = bs.TurnTimePerCube;

		if (!rigid) {
			rigid = this.gameObject.GetComponent<Rigidbody>();
		}

		if (rigid) {
			// Kinematic keeps physics from moving the boat until Go clears the flag.
			rigid.isKinematic = true;
		}
	}

	#region Game Over

	public GameObject GameOverVisualEffectObject;
	public Animator GameOverAnimator;

	public string GameOverAnimationStateName;

	public float GameOverBoatDrag = 0.5f;

	#endregion

	void Start() {
		if (!rigid) {
			rigid = this.gameObject.GetComponent<Rigidbody>();
		}

		WaterLevel = 0f;
		CurrentSpeed = 0f;
	}

	/// <summary>
	/// The target the water level eases toward; FillWater raises it with no upper cap, while
	/// DecreaseWater lowers it but never below zero.
	/// </summary>
	float desWaterLevel;

	public void Go() {
		Started = true;
		if (rigid) {
			rigid.isKinematic = false;
		}
	}

	void Update() {
		if (!Started) {
			return;
		}

		// lerp the water level
		WaterLevel = Mathf.MoveTowards(WaterLevel, desWaterLevel, Time.deltaTime * WaterSmooth);

		transform.rotation = RotationClamp(transform.localRotation, Vector3.forward);
	}

	private float turnAxis;
	private Rigidbody rigid;

	private bool isGameOver = false;

	/// <summary>
	/// The Data of the level.
	/// </summary>
	private BoatLevelData bdata;

	void FixedUpdate() {
		if (!Started || isGameOver) {
			return;
		}
		// accerlation of the boat
		rigid.AddForce(transform.forward * bdata.BoatAcceleration, ForceMode.Acceleration);

		// limit the boat speed
		if (rigid.velocity.magnitude > bdata.BoatMaxSpeed) {
			// Over the cap, the velocity is replaced by straight forward at max speed, which also
			// drops any sideways drift.
			rigid.velocity = transform.forward * bdata.BoatMaxSpeed;
		}

		RotationSoftCap(Vector3.forward);

		TurnBoat();
	}

	/// <summary>
	/// Example: count 3 sets turnAxis to the curve value at 3, capped at TurnTimeMax; count -3
	/// gives the negative of that value; count 0 gives minus the curve value at 0.
	/// </summary>
	public void TurnDir(int count) {
		// get new turn axis by count
		if (0 < count) {
			turnAxis = TurnTimePerCube.Evaluate(count);
		} else {
			turnAxis = -TurnTimePerCube.Evaluate(Mathf.Abs(count));
		}

		// max turn axis cap
		if (0 < turnAxis) {
			turnAxis = Mathf.Min(turnAxis, TurnTimeMax);
		} else {
			turnAxis = Mathf.Max(turnAxis, -TurnTimeMax);
		}
	}

	int coinsCollected;

	/// <summary>
	/// turnAxis works as remaining turn time: torque is applied each step while the time counts
	/// down, until it lies within 0.05 of zero, so 0.5 turns for roughly half a second.
	/// </summary>
	public void TurnBoat() {
		// direction
		if (0.05f < turnAxis) {
			rigid.AddTorque(Vector3.up * TurnForce);
			turnAxis -= Time.deltaTime;
		} else if (turnAxis < -0.05f) {
			rigid.AddTorque(Vector3.up * -TurnForce);
			turnAxis += Time.deltaTime;
		}

		if (SteerEvent != null) {
			// Sends 1 plus the angular speed, so the value is 1 when the boat is not spinning.
			SteerEvent(1f + rigid.angularVelocity.magnitude * 1f);
		}
	}

	/// <summary>
	/// Example: with RotHardCap 30 and a rotation 40 degrees off target, v is rotated 10 degrees
	/// back to the limit and the spin is zeroed; within 30 degrees, v comes back unchanged.
	/// </summary>
	public Quaternion RotationClamp(Quaternion v, Vector3 dir) {
		Quaternion target = Quaternion.LookRotation(dir, Vector3.up);
		float angleTest = Quaternion.Angle(v, target);

		angleTest -= RotHardCap;
		if (0f < angleTest) {
			v = Quaternion.RotateTowards(v, target, angleTest);
			rigid.angularVelocity = Vector3.zero;
		}
		return v;
	}

	public void RotationSoftCap(Vector3 dir) {
		Quaternion target = Quaternion.LookRotation(dir, Vector3.up);
		float angleTest = Quaternion.Angle(transform.rotation, target);

		angleTest -= RotSoftCap;
		if (0f < angleTest) {
			// vp is the target turned 90 degrees about up; the sign of twice the dot product minus
			// 0.5 decides which way the torque is applied.
			Quaternion vp = Quaternion.LookRotation(Vector3.right, Vector3.up) * target;
			float angleTest2 = Quaternion.Dot(transform.rotation, vp);
			angleTest2 -= 0.5f;
			angleTest2 *= 2f;
			if (Mathf.Approximately(Mathf.Sign(angleTest2), 1f)) {
				rigid.AddTorque(Vector3.up * -SoftCapForce, ForceMode.Acceleration);
			} else {
				rigid.AddTorque(Vector3.up * SoftCapForce, ForceMode.Acceleration);
			}
		}
	}

	public void ShowGameOverEffects() {
		isGameOver = true;
		// Drag slows the boat now that FixedUpdate no longer adds acceleration.
		this.gameObject.GetComponent<Rigidbody>().drag = GameOverBoatDrag;

		if (GameOverVisualEffectObject != null) {
			GameOverVisualEffectObject.SetActive(true);
		}

		if (GameOverAnimator != null) {
			GameOverAnimator.Play(GameOverAnimationStateName);
		}
	}

	public void AddCoins(int amount) {
		coinsCollected += amount;
	}

	public int GetCoinsCollected() {
		return coinsCollected;
	}

	public void FillWater(float v) {
		desWaterLevel += v;
	}

	public void Bounce(Vector3 force) {
		Debug.Log("Bounce! " + force);
		rigid.AddForce(force, ForceMode.Impulse);
	}

	public void BounceByPoint(ForceByPoint fbp) {
		Debug.Log("Side Bounce! " + fbp.Force);
		rigid.AddForceAtPosition(transform.TransformDirection(fbp.Force), fbp.Point, ForceMode.VelocityChange);
	}

	public void DecreaseWater(int count) {
		desWaterLevel -= bdata.WaterReducedByBucket * count;
		desWaterLevel = Mathf.Max(desWaterLevel, 0f);
	}

	/// <summary>
	/// BoatSideBouncer sends this through SendMessage; BounceByPoint treats Force as local and
	/// turns it into world space.
	/// </summary>
	public struct ForceByPoint {
		public Vector3 Force;
		public Vector3 Point;

		public ForceByPoint(Vector3 force, Vector3 point) {
			Point = point;
			Force = force;
		}
	}
}
