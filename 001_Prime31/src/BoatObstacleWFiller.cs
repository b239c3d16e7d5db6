/*
 * On hit, sends FillWater with FillAmount to the hitter, then disables its collider and GameObject
 * for reuse and asks for a camera shake.
 */
using UnityEngine;

public class BoatObstacleWFiller : BoatObstacle
{
    private Collider col;
    public float CameraShakeTime = 0.6f;
    public float FillAmount = 0.1f;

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
        // A receiver is required here, so a hitter without a FillWater method causes a Unity
        // error.
        obj.SendMessage("FillWater", FillAmount);

        Collider c = gameObject.GetComponent<Collider>();

        if (c)
        {
            c.enabled = false;
        }

        gameObject.SetActive(false);
        Delegator.I.TryShakeSceneCamera(CameraShakeTime);
    }
}
