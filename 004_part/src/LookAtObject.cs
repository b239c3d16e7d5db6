/*
 * Turns this object each frame to face a target, falling back to the main camera or an object
 * named Camera. With RotateYOnly it aims at a point with the target's x and z and its own height,
 * so it turns only around its vertical axis. stupidMaxFix then spins it a further 180 degrees.
 */
using System;
using UnityEngine;

[Serializable]
public class LookAtObject : MonoBehaviour
{
    public GameObject ObjectToLook;
    public bool RotateYOnly;
    public bool stupidMaxFix;
    public LookAtObject()
    {
        this.RotateYOnly = true;
        this.stupidMaxFix = true;
    }
    public virtual void Start()
    {
        if (!this.ObjectToLook)
        {
            Debug.Log("Object " + this.name + " don't have a target to look. Making it look Main Camera");
            if (Camera.main != null)
            {
                this.ObjectToLook = ((GameObject)Camera.main.gameObject);
            }
            if (!this.ObjectToLook)
            {
                this.ObjectToLook = ((GameObject)GameObject.Find("Camera").gameObject);
            }
        }
    }
    public virtual void LateUpdate()
    {
        Vector3 a = new Vector3(((float)0), ((float)0), ((float)0));
        if (this.RotateYOnly)
        {
            // Only the y difference survives in a, so target minus a below gives the target's x
            // and z at this object's own y.
            a = this.ObjectToLook.transform.position - this.transform.position;
            a.x = 0;
            a.z = 0;
        }
        this.transform.LookAt(this.ObjectToLook.transform.position - a);
        if (this.stupidMaxFix)
        {
            this.transform.Rotate(new Vector3(((float)0), ((float)180), ((float)0)));
        }
    }
    public virtual void Main()
    {
    }
}
