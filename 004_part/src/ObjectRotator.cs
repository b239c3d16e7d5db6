/*
 * Spins this object each frame by per-axis rates in degrees per second. It disables itself when no
 * camera sees it unless RotateWhenInvisible is set, and re-enables itself on becoming visible.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectRotator : MonoBehaviour
{
    public float RotateX;
    public float RotateY;
    public float RotateZ;
    public bool RotateWhenInvisible;
    public ObjectRotator()
    {
    }
    public virtual void Update()
    {
        this.transform.Rotate(this.RotateX * Time.deltaTime, this.RotateY * Time.deltaTime, this.RotateZ * Time.deltaTime);
    }
    public virtual void OnBecameVisible()
    {
        ((Behaviour)this).enabled = true;
    }
    public virtual void OnBecameInvisible()
    {
        if (!this.RotateWhenInvisible)
        {
            ((Behaviour)this).enabled = false;
        }
    }
    public virtual void Main()
    {
    }
}
