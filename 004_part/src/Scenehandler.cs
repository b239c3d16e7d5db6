using System.Collections;
using UnityEngine;

/// <summary>
/// Hub of the rocket levels: picks fill the level's attribute meters and fire the thrusters that
/// RocketStuff hands over. Race scenes have none, so its users check instance first.
/// </summary>
public class Scenehandler : MonoBehaviour
{
	public static Scenehandler instance;

	[Header("The rocket that the camera follows")]
	public GameObject rocker;

	[HideInInspector] public Rigidbody MainThruster;
	[HideInInspector] public Rigidbody RightThruster;
	[HideInInspector] public Rigidbody LeftThruster;
	[HideInInspector] public GameObject WobbleObject;
	[HideInInspector] public ParticleEmitter ThrustEmitter;
	[HideInInspector] public ParticleEmitter ThrustSmokeEmitter;
	[HideInInspector] public Renderer FlameObject;
	[HideInInspector] public Renderer RightFlameRenderer;
	[HideInInspector] public Renderer LeftFlameRenderer;
	[HideInInspector] public Renderer RightSmokeRenderer;
	[HideInInspector] public Renderer LeftSmokeRenderer;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// A chain of count pieces of attribute type fills that meter (up to its MaxValue) and gives
	/// the main thruster an upward push of count times the level's multiplier; the flame burns for
	/// the level's shake time. Side thrusters add their share of the push.
	/// </summary>
	public IEnumerator HandlePick(int type, int count, CubeHandler handler)
	{
		curLevel lvl = Game.I.lvl;
		if (lvl.attributes != null && type >= 0 && type < lvl.attributes.Length)
		{
			attribute a = lvl.attributes[type];
			a.curValue = Mathf.Min(a.MaxValue, a.curValue + count);
		}

		float push = count * lvl.MainThrusterMultiplier;
		if (MainThruster)
			MainThruster.AddForce(Vector3.up * push, ForceMode.Impulse);
		if (RightThruster)
			RightThruster.AddForce(Vector3.up * push * lvl.SideThrustersAddition, ForceMode.Impulse);
		if (LeftThruster)
			LeftThruster.AddForce(Vector3.up * push * lvl.SideThrustersAddition, ForceMode.Impulse);

		setThrust(true);
		yield return new WaitForSeconds(lvl.ShakeEffectTime);
		setThrust(false);
	}

	/// <summary>
	/// While a long enough chain is held the side flames show, as a preview of the push.
	/// </summary>
	public void SelectionChanged(bool sendIt, int type, int count)
	{
		bool show = sendIt && type > -1 && count >= Game.I.lvl.MinSelectionCount;
		if (RightFlameRenderer)
			RightFlameRenderer.enabled = show;
		if (LeftFlameRenderer)
			LeftFlameRenderer.enabled = show;
	}

	void setThrust(bool on)
	{
		if (FlameObject)
			FlameObject.enabled = on;
		if (ThrustEmitter)
			ThrustEmitter.emit = on;
		if (ThrustSmokeEmitter)
			ThrustSmokeEmitter.emit = on;
	}
}
