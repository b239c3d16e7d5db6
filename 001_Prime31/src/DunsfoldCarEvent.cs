/*
 * Trigger volumes that react to a DunsCar entering, staying in and leaving them: they play sounds,
 * register themselves with the car as a slowdown, and offer a particle emitter that a car can
 * parent to itself through IFollowCarPEmitter. Awake creates the emitter instance and Start
 * records its local pose. EnableEmitter and DisableEmitter then reuse that pose and detach the
 * emitter after a delay. Subclasses supply DoEvent.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public abstract class DunsfoldCarEvent : MonoBehaviour, DunsfoldScene.IFollowCarPEmitter
{
	[Header("Takes the local position and local rotation account.. Should be relative to what they would be in the car")]
	public ParticleSystem ParticleSystemPrefab;
	private ParticleSystem _instPS;
	public float RemoveFromParentAfter;
	public Vector3 EmitterOffset;
	public Vector3 EmitterForward;
	private Vector3 localOffset;
	private Quaternion localRotation;

	[SoundGroup]
	public string OnCarEnterTriggerSound;
	[SoundGroup]
	public string OnCarStayTriggerSound;

	public abstract void DoEvent(DunsCar car);

	private void Awake()
	{
		_instPS = Instantiate(ParticleSystemPrefab);
	}

	public ParticleSystem Emitter()
	{
		return _instPS;
	}

	public void EnableEmitter(Transform parent)
	{
		if (!_instPS)
			return;
		_instPS.transform.SetParent(parent);

		var emit = _instPS.emission;
		emit.enabled = true;

		// The pose captured in Start is reapplied after reparenting, so the prefab's local
		// transform becomes relative to the new parent.
		_instPS.transform.localPosition = localOffset;
		_instPS.transform.localRotation = localRotation;
		_instPS.Play();
	}

	public void DisableEmitter()
	{
		if (!_instPS)
			return;

		var emit = _instPS.emission;
		if (emit.enabled)
		{
			emit.enabled = false;
			// Detaching waits RemoveFromParentAfter seconds. The check after the wait skips it if
			// EnableEmitter turned emission back on in the meantime.
			StartCoroutine(disableEmitterAfter());
		}
	}

	IEnumerator disableEmitterAfter()
	{
		if (!_instPS)
			yield break;

		yield return new WaitForSeconds(RemoveFromParentAfter);
		var emit = _instPS.emission;
		if (!emit.enabled)
			_instPS.transform.SetParent(null);
	}

	void Start()
	{
		if (_instPS != null)
		{
			localOffset = _instPS.transform.localPosition;
			localRotation = _instPS.transform.localRotation;
		}
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		var car = other.GetComponent<DunsCar>();
		if (car)
		{
			MasterAudio.PlaySound(OnCarEnterTriggerSound);

			car.RegisterSlowDown(this);

			if (_instPS == null)
				return;
			// The car holds one SlowDEffect, and this trigger takes it over unless the current
			// effect already uses this same emitter instance.
			if (car.SlowDEffect == null)
				car.SlowDEffect = this;
			else if (_instPS != car.SlowDEffect.Emitter())
				car.SlowDEffect = this;
		}
	}

	public virtual void OnTriggerStay(Collider other)
	{
		var car = other.GetComponent<DunsCar>();
		if (car)
		{
			MasterAudio.PlaySound(OnCarStayTriggerSound);
			if (_instPS == null)
				return;
			if (car.SlowDEffect == null)
				car.SlowDEffect = this;
			else if (_instPS != car.SlowDEffect.Emitter())
				car.SlowDEffect = this;
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		var car = other.GetComponent<DunsCar>();
		if (car)
		{
			car.UnRegisterSlowDown(this);
			MasterAudio.StopAllOfSound(OnCarStayTriggerSound);

			if (_instPS == null || car.SlowDEffect == null)
				return;

			// The car's effect is cleared only while this trigger still owns it, so leaving one
			// overlapping volume does not drop another volume's emitter.
			if (car.SlowDEffect.Emitter() == _instPS)
				car.SlowDEffect = null;
		}
	}
}
