/*
 * Flies a physics object toward a point just short of the object named "SceneCamera", then spawns
 * effects on arrival and can destroy itself. Start finds the camera and parents to it. The first
 * Update runs Init, which decides from ForwardDirection whether the object is behind the camera
 * and sets the target offset on its own side. Update pushes with forces until it is within
 * distanceToStop. It then turns kinematic, glides on at the speed it had, and spawns once within
 * 0.1.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BoxerMaster : MonoBehaviour {
	public LayerMask RearViewIgnoreLayer;
	Vector3 targetPoint;
	Vector3 targetOffset;
	Transform targetObject;
	Rigidbody myRigidbody;

	float endVelocity;
	bool hasEndVelocity;

	bool init;
	bool isBehind;

	public GameObject[] SpawnTheseOnCollision;
	public bool DestroySelfOnCollision;
	public float SelfDestructTime;

	bool alreadyCollided;

	public float distanceToStop = 0.5f;
	public float speed = 4f;
	public string SplatSoundGroupName = "wet_slap";

	public Vector3 ForwardDirection = Vector3.right;

	void SpawnThing(){
		// Update keeps calling this every frame once within 0.1, so the flag limits spawning to a
		// single time.
		if (alreadyCollided)
			return;
		alreadyCollided = true;
		foreach(var thing in SpawnTheseOnCollision){
			var go = Instantiate(thing, transform.position, transform.rotation, transform.parent);
			if (go)
				go.SendMessage("Explode", SendMessageOptions.DontRequireReceiver);
			if (isBehind){
				// Only direct children and the root move to RearViewMirrorIgnore, so deeper
				// descendants keep their layers.
				foreach(Transform tr in go.transform){
					tr.gameObject.layer = LayerMask.NameToLayer("RearViewMirrorIgnore");
				}
				go.layer = LayerMask.NameToLayer("RearViewMirrorIgnore");
			}
		}
		// Goes through SendMessage, which reaches PlaySplatSound below on this same object.
		gameObject.SendMessage("PlaySplatSound", SendMessageOptions.DontRequireReceiver);
		if (DestroySelfOnCollision)
			Destroy(gameObject, SelfDestructTime);
		
	}

	void Start(){
		// Init waits for the first Update, which runs after this, so targetObject is already set
		// when Init needs it.
		targetObject = GameObject.Find("SceneCamera").transform;
		myRigidbody = GetComponent<Rigidbody>();
		transform.parent = targetObject;
	}

	void Init(){
		// The sign is +1 when the camera lies ahead along ForwardDirection and -1 when it lies
		// behind; Mathf.Sign gives 1 for 0. Example: ForwardDirection right, camera at x=5, object
		// at x=0 gives sign 1. The offset is then (-0.5,0,0), so the object stops half a unit
		// short on its own side.
		float sign = Mathf.Sign(Vector3.Dot(ForwardDirection, (targetObject.position - transform.position).normalized));
		if (sign < 0){
			isBehind = true;
			foreach(Transform tr in transform){
				tr.gameObject.layer = LayerMask.NameToLayer("RearViewMirrorIgnore");
			}
		}
		targetOffset = ForwardDirection * distanceToStop * -sign;

		init = true;
	}

	void Update()
	{
		if (!init)
			Init();

		targetPoint = targetObject.position + targetOffset;
		if (Vector3.Distance(targetPoint, transform.position) > distanceToStop)
		{
			transform.LookAt(targetObject.position);
			myRigidbody.AddForce((targetPoint - transform.position).normalized * speed * Time.deltaTime, ForceMode.Force);
		}
		else
		{
			if (!hasEndVelocity)
			{
				// The speed is captured once, on entering the stop range. After that the body is
				// kinematic and its velocity no longer changes.
				endVelocity = myRigidbody.velocity.magnitude;
				hasEndVelocity = true;
			}
			myRigidbody.isKinematic = true;
			transform.position = Vector3.MoveTowards(transform.position, targetPoint, endVelocity * Time.deltaTime);
			if (Vector3.Distance(transform.position, targetPoint) < 0.1f)
				SpawnThing();
		}
	}

	void OnDrawGizmos(){
		Gizmos.DrawLine(targetPoint, targetPoint + Vector3.up);
		Gizmos.DrawLine(transform.position, transform.position + (targetPoint - transform.localPosition).normalized);
	}

	public void PlaySplatSound(){
		MasterAudio.PlaySound(SplatSoundGroupName);
	}
}
