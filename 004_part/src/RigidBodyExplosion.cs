/*
 * Applies one burst of explosion force when the object starts. Each collider within radius of its
 * position that has a Rigidbody pushes that body away from the point.
 */
using System;
using UnityEngine;

[Serializable]
public class RigidBodyExplosion : MonoBehaviour
{
    public float radius;
    public float power;
    public RigidBodyExplosion()
    {
        this.radius = 5f;
        this.power = 10f;
    }
    public virtual void Start()
    {
        Vector3 a = this.transform.position;
        // A body with several colliders in range is found once per collider and so receives the
        // force more than once.
        Collider[] b = Physics.OverlapSphere(a, this.radius);
        int e = 0;
        Collider[] f = b;
        for (int g = ((Array)f).Length; e < g; ++e)
        {
            Rigidbody c = ((Component)f[e]).GetComponent<Rigidbody>();
            if (c != null)
            {
                // The final argument of 3 raises the apparent explosion point, which gives the
                // push an upward component.
                c.AddExplosionForce(this.power, a, this.radius, 3f);
            }
        }
    }
    public virtual void Main()
    {
    }
}
