/*
 * Forwards this object's trigger enter, stay and exit events to optional delegate fields. Each
 * call passes the other collider and the point on that collider's bounds nearest to this object's
 * position.
 */
using UnityEngine;

[RequireComponent (typeof (Collider))]
public class DelegateTrigger : MonoBehaviour 
{
	public Delegator.Action<Collider, Vector3> onTriggerEnter;
	public Delegator.Action<Collider, Vector3> onTriggerStay;
	public Delegator.Action<Collider, Vector3> onTriggerExit;

	// Use this for initialization
	void Start () 
	{	
		var c = gameObject.GetComponent<Collider>();
		// Without a collider no trigger callbacks can arrive, so the whole GameObject is
		// destroyed, not just this component.
		if(null == c ) 
		{
			Debug.LogError("Collider was null, destroying myself");	
			Destroy(gameObject);
		}
	}

	void OnTriggerEnter( Collider other ) 
	{		
		if( null != onTriggerEnter ) 
		{	
			// ClosestPointOnBounds gives a point on the other collider's bounding box, or this
			// position itself when it lies inside those bounds.
			onTriggerEnter( other, other.ClosestPointOnBounds( transform.position ) );	
		}
	}

	void OnTriggerStay( Collider other ) 
	{		
		if( null != onTriggerStay ) 
		{	
			onTriggerStay( other, other.ClosestPointOnBounds( transform.position ) );	
		}
	}

	void OnTriggerExit( Collider other ) 
	{	
		if( null != onTriggerExit ) 
		{	
			onTriggerExit( other, other.ClosestPointOnBounds( transform.position ) );
		}
	}
}
