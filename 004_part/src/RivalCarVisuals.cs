/*
 * Spins a rival car's front and back wheels. Start turns each per-axis rate into a multiple of
 * 360. Each continueUpdate call then rotates both wheels by rate times pi times frame time, scaled
 * by the inherited modifiedSpeed.
 */
using System;
using UnityEngine;

[Serializable]
public class RivalCarVisuals : RivalCarVisualsData
{
    public Transform frontWheelTransform;
    public Transform backWheelTransform;
    public float RotateX;
    public float RotateY;
    public float RotateZ;
    public RivalCarVisuals()
    {
    }
    public override void Start()
    {
        // A rate of 0.5 becomes 180, so with modifiedSpeed 1 a wheel turns about 565 degrees per
        // second (180 times pi).
        this.RotateX *= 360f;
        this.RotateY *= 360f;
        this.RotateZ *= 360f;
    }
    public override void continueUpdate()
    {
        if (this.frontWheelTransform)
        {
            this.frontWheelTransform.Rotate((3.1415926535897931f * this.RotateX * Time.deltaTime) * this.modifiedSpeed, (3.1415926535897931f * this.RotateY * Time.deltaTime) * this.modifiedSpeed, (3.1415926535897931f * this.RotateZ * Time.deltaTime) * this.modifiedSpeed);
        }
        if (this.backWheelTransform)
        {
            this.backWheelTransform.Rotate((3.1415926535897931f * this.RotateX * Time.deltaTime) * this.modifiedSpeed, (3.1415926535897931f * this.RotateY * Time.deltaTime) * this.modifiedSpeed, (3.1415926535897931f * this.RotateZ * Time.deltaTime) * this.modifiedSpeed);
        }
    }
}
