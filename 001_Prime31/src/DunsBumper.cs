/*
 * On collision enter and on every physics step of contact, subtracts the collision impulse
 * magnitude from the other rigidbody's z velocity, plays CollisionSound and emits particles from a
 * child particle system. Particles start at the first contact point and fly against the contact
 * normal at Velocity, plus AdditiveVelocity. Without a child particle system, only the push and
 * the sound happen.
 */
using UnityEngine;

using DarkTonic;
using DarkTonic.MasterAudio;

/// <summary>
/// Script for asset DunsBumper.
/// </summary>
public class DunsBumper : MonoBehaviour
{
    [Header("For upwards direction or smth")]
    public Vector3 AdditiveVelocity;

    private ParticleSystem ps;
    private ParticleSystem.EmissionModule ems;
    public ParticleSystem.EmitParams pparams;

    [SoundGroup]
    public string CollisionSound = string.Empty;

    [Header("Particle System things")]
    public int ParticleCount = 10;
    public float Velocity = 5f;

    void Awake() 
	{
        ps = gameObject.GetComponentInChildren<ParticleSystem>();
        if (ps )
        {
            ems = ps.emission;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision == null) return;

        Rigidbody rb = collision.gameObject.GetComponent<Rigidbody>();
        if(rb)
        {
            // The impulse magnitude comes off vz, so vz 10 with impulse 4 leaves 6; an impulse
            // larger than vz reverses the z direction.
            rb.velocity -= new Vector3(0f, 0f, collision.impulse.magnitude);
        }

        MasterAudio.PlaySound(CollisionSound);
        emitParticles(collision);
    }

    /// <summary>
    /// Because this runs on every step of a lasting contact, the push, the sound and the particles
    /// repeat while the bodies touch.
    /// </summary>
    private void OnCollisionStay(Collision collision)
    {
        if (collision == null) return;

        Rigidbody rb = collision.gameObject.GetComponent<Rigidbody>();
        if (rb)
        {
            rb.velocity -= new Vector3(0f, 0f, collision.impulse.magnitude);
        }

        MasterAudio.PlaySound(CollisionSound);
        emitParticles(collision);
    }

    private void emitParticles(Collision collision)
    {
        if (!ps) return;
        // Only the first contact point sets the particles' position and direction.
        Vector3 point = collision.contacts[0].point;
        Vector3 normal = collision.contacts[0].normal;

        pparams = new ParticleSystem.EmitParams();

        pparams.position = point;
        // Example: normal (0,0,1), Velocity 5 and AdditiveVelocity (0,2,0) give (0,2,-5).
        pparams.velocity = normal * -Velocity + AdditiveVelocity;
        pparams.axisOfRotation = normal;
        ps.Emit(pparams, ParticleCount);
    }
}
