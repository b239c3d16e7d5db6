/*
 * Moves and turns this object to follow a target by lerping toward a point given in the target's
 * local space, optionally snapping chosen axes exactly. The work runs in LateUpdate or
 * FixedUpdate, as UseFixedUpdate picks, and each pass also drives the assigned CameraShaker, which
 * Start tells not to update itself. With no target, it looks up Scenehandler's rocker and the
 * level's camera settings. ShakeIt jitters FollowPosition in a coroutine and restores it
 * afterwards.
 */
using UnityEngine;

[System.Serializable]
public class SmoothFollow3 : MonoBehaviour  {
	
	public Transform target;
	public Vector3 FollowPosition = new Vector3(0,0,5);
	public float damping = 5;
	public bool lockX = false;
	public bool lockY = false;
	public bool lockZ = false;
	
	public bool smoothRotation = true;
	public float rotationDamping = 10;
	public bool UseFixedUpdate=false;
	public CameraShaker CameraShake;
	
	private Vector3 sm;
	
	private CameraShaker cameraShake;

	public void Start () {
		if(target==null)FollowPosition=transform.position;
		if(CameraShake!=null)CameraShake.SomeoneElseWillCallMe=true;
	}
	
	//Late Update is called once per frame
	public void LateUpdate()
	{if(!UseFixedUpdate)updater();}
	
	public void FixedUpdate()
	{if(UseFixedUpdate)updater();}
	
	public void SetTarget(Transform t)
	{target=t;}
	
	public void updater () {
		
		if(target)
		{
		var wantedPosition = target.TransformPoint(FollowPosition);
		// The lerp factor is deltaTime * damping, so at 60 fps with damping 5 the object covers
		// about 8% of the remaining distance each frame.
		transform.position = Vector3.Lerp(transform.position, wantedPosition, Time.deltaTime * damping);
		
			// Locked axes skip the smoothing and take the wanted coordinate exactly.
			if(lockX)
			{
				Vector3 px = transform.position;
				px.x = wantedPosition.x;
				transform.position = px;
			}
			if(lockY)
			{
				Vector3 py = transform.position;
				py.y = wantedPosition.y;
				transform.position = py;
			}
			if(lockZ)
			{
				Vector3 pz = transform.position;
				pz.z = wantedPosition.z;
				transform.position = pz;
			}
			
			if(smoothRotation)
			{
				// sm shifts the look-at point away from the target's position; it is only set from
				// the level's CameraStaringMod when the target is picked up.
				Quaternion wantedRotation = Quaternion.LookRotation(target.position + sm - transform.position, target.up);
				transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, Time.deltaTime * rotationDamping);
			}
			else transform.LookAt(target.position + sm, Vector3.up);
			}
			else
			{
				// sm is cleared first, so no old offset is kept when no level data is found.
				sm = Vector3.zero;
				if(Scenehandler.instance) 
				{
					if(Scenehandler.instance.rocker)
					{
						
						target=Scenehandler.instance.rocker.transform;
						if(Game.I)
						{
							FollowPosition=((Level)Game.I.lvl).CameraFollowPosition;
							sm=((Level)Game.I.lvl).CameraStaringMod;
						}
					}
					
				}
				else transform.position = FollowPosition;
				
			}
			
		if(CameraShake!=null)CameraShake.ShakeUpdate();
		
	}
	
	public void ShakeIt(float time,float magnitude)
	{
		StartCoroutine(shakeIt(time,magnitude));
	}
	
	private System.Collections.IEnumerator shakeIt(float time,float magnitude)
	{float elapsed = 0;
 
		float percentComplete = 0; 
		float damper = 0;
		float x = 0;
		float y = 0;
		float z = 0;
		
		var originalCamPos = FollowPosition;
 
		   while (elapsed < time)
		  {
			 elapsed += Time.deltaTime;          
 
	percentComplete = elapsed / time;
			// damper stays 1 for the first 75% of the shake, then falls linearly to 0; e.g. at 90%
			// complete it is 1 - (3.6 - 3) = 0.4.
			damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);
 
			x = Random.value * 2.0f - 1.0f;
			y = Random.value * 2.0f - 1.0f;
			z = Random.value * 2.0f - 1.0f;
			// Locked axes get no shake; the others move up to magnitude * time * damper in either
			// direction.
			x *= lockX?0:magnitude * time * damper;
			y *= lockY?0:magnitude * time * damper;
			z *= lockZ?0:magnitude * time * damper;
 
			 FollowPosition= new Vector3(originalCamPos.x + x,originalCamPos.y + y,originalCamPos.z + z);
 
			 yield return null;
		   }
		
		FollowPosition = originalCamPos;
	}
	
}
