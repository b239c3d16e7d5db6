using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class BoatSideBouncer : MonoBehaviour {

	/// <summary>
	/// The collision sound when boat side collided.
	/// </summary>

	[SoundGroup]
	public string CollisionSound;

	/// <summary>
	/// Instantiate prefabs when collided.
	/// </summary>
	public List<GameObject> CreateOnHit;

	/// <summary>
	/// The water to fill amount when hit.
	/// </summary>
	public float WaterFillAmount = 0.1f;

	/// <summary>
	/// The camera shake time.
	/// </summary>
	public float CameraShakeTime = 0.6f;

	/// <summary>
	/// The force.
	/// </summary>
	public float Force = 5f;

	/// <summary>
	/// The cool down between collision
	/// </summary>
	public float CoolDown = 0.5f;

	private float bounceCD;

	/// <summary>
	/// A bounce pushes the boat, fills water, shakes the camera, plays a sound and spawns effects,
	/// at most once per CoolDown.
	/// </summary>
	private void OnCollisionEnter(Collision col) {
		if (col == null) {
			return;
		}

		// bounceCD holds the earliest time the next hit counts; equal times are still ignored.
		if (bounceCD >= Time.time) {
			return;
		}

		// The reflection uses the colliding object's forward, not its velocity, so the push does
		// not depend on speed.
		var dir = Vector3.Reflect(col.transform.forward, col.contacts[0].normal);

		Debug.DrawLine(col.contacts[0].point, col.contacts[0].point + dir.normalized, Color.red, 10f);

		// Sent by name, so the receiver only needs BounceByPoint and FillWater methods; other
		// colliders ignore them silently.
		col.gameObject.SendMessage("BounceByPoint", new Toybota.ForceByPoint(dir.normalized * Force, col.contacts[0].point), SendMessageOptions.DontRequireReceiver);
		col.gameObject.SendMessage("FillWater", WaterFillAmount, SendMessageOptions.DontRequireReceiver);

		bounceCD = Time.time + CoolDown;

		Delegator.I.TryShakeSceneCamera(CameraShakeTime);

		if (!string.IsNullOrEmpty(CollisionSound)) {
			MasterAudio.PlaySound(CollisionSound);
		}

		// Every prefab spawns at the first contact point on each accepted hit.
		if (CreateOnHit != null) {
			foreach (var inst in CreateOnHit) {
				GameObject go = Instantiate(inst) as GameObject;
				go.transform.position = col.contacts[0].point;
			}
		}
	}
}
