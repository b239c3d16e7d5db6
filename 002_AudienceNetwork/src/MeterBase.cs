/*
 * Base for meter components. On Start it records whether the meter sits under UIHelper.I's root,
 * registers itself through the overridable addMe, then runs the subclass hook AfterStart.
 */
using UnityEngine;

public class MeterBase : MonoBehaviour
{
    public int meterNumber;
    public Transform ParticleTarget;
    private bool isInMain;

    public Vector3 ParticleTargetPosition
    {
        get
        {
            // Falls back to the meter's own position when no ParticleTarget is assigned.
            if (ParticleTarget != null)
                return ParticleTarget.position;
            else return transform.position;
        }
    }

    public bool IsInMain
    {
        get
        {
            return isInMain;
        }
    }

    void Start()
    {
        // get is in main
        if (transform.root == UIHelper.I.transform)
        {
            isInMain = true;
        }
        addMe();

        AfterStart();
    }

    virtual protected void addMe()
    {
        MetersHandler.I.AddBaseMeter(this);
    }

    virtual protected void AfterStart()
    {

    }
}
