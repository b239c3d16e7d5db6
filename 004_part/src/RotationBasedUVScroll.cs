/*
 * Scrolls this object's material texture horizontally in step with a transform's rotation, using
 * the target transform if one is set and this object's own otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class RotationBasedUVScroll : MonoBehaviour {

    public int Sides = 4;

    private MeshRenderer r;
    private Material m;
    public Transform TargetTransform;
    public bool FollowY = false;

    private Transform t;
    
    public virtual void Start () {
			r = GetComponent<MeshRenderer>();
			if (r) m = r.material;
		
		if (TargetTransform != null) t = TargetTransform;
		else t = gameObject.transform;
    }
	
	public virtual void Update () {
		if (m) {
			if (FollowY) {
				// Uses the quaternion component, not an angle: with 4 sides and a rotation.y of
				// 0.5, the offset is about 0.64.
				float newOffset = t.rotation.y * (Sides*1.0f) / 3.1415927f;
				Vector2 offs = m.mainTextureOffset; offs.x = newOffset;
				m.mainTextureOffset = offs;
			}else{
				float newOffset = t.rotation.x * (Sides*1.0f) / 3.1415927f;
				Vector2 offs = m.mainTextureOffset; offs.x = newOffset;
				m.mainTextureOffset = offs;
			}
		}
	}
    public virtual void Main() {
    }
}
