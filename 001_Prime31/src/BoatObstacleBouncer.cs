/*
 * On hit, pushes the hitter away with a Bounce message along the direction from this obstacle to
 * the hitter, scaled by Force. It then disables its collider and GameObject so it waits in the
 * pool, and asks for a camera shake.
 */
using UnityEngine;

public class BoatObstacleBouncer : BoatObstacle
{
    private Collider col;
    public float CameraShakeTime = 0.6f;
    public float Force = 10f;

    private void Awake()
    {
        col = gameObject.GetComponent<Collider>();
    }

    public override void Enable()
    {
        col.enabled = true;
        gameObject.SetActive(true);
    }

    public override void OnHitEnter(GameObject obj)
    {
        // Example: obstacle at the origin and boat at (3,0,4) give the direction (0.6,0,0.8). With
        // Force 10 the push is (6,0,8).
        Vector3 force = obj.transform.position - transform.position;
        force = force.normalized;

        // This SendMessage call has no DontRequireReceiver, so Unity reports an error if the
        // hitter has no Bounce method.
        obj.SendMessage("Bounce", force * Force);

        Collider c = gameObject.GetComponent<Collider>();

        if (c)
        {
            c.enabled = false;
        }
      
        gameObject.SetActive(false);
        Delegator.I.TryShakeSceneCamera(CameraShakeTime);
    }
}
