/*
 * Base for objects the boat runs into. On a collision or trigger it plays an optional MasterAudio
 * sound group, spawns the CreateOnHit prefabs at a hit point, and then passes the other object to
 * the subclass's OnHitEnter. Subclasses implement Enable so pooled objects can be reactivated.
 * OnEnable turns the collider back on, because subclasses switch it off when hit.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public abstract class BoatObstacle : MonoBehaviour, IBoatObstacle
{
    [SoundGroup]
    public string CollisionSound;
    public List<GameObject> CreateOnHit;
    /// <summary>
    /// Only affects triggers. When set, hit effects spawn at this object's pivot instead of at the
    /// midpoint between the two objects.
    /// </summary>
    public bool CreateHitObjectsOnMyPivot;

    public abstract void Enable();
    public abstract void OnHitEnter(GameObject obj);

    public void EnableObs()
    {
        gameObject.SetActive(true);
    }

    public void DisableObs()
    {
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        Collider c = gameObject.GetComponent<Collider>();

        if (c)
        {
            c.enabled = true;
        }
    }

    private void CreateObject(Vector3 p)
    {
        if (CreateOnHit != null)
        {
            foreach (GameObject o in CreateOnHit)
            {
                GameObject go = Instantiate(o);
                go.transform.position = p;
            }
        }
    }

    public virtual void OnCollisionEnter(Collision col)
    {
        if (col != null)
        {
            if (!string.IsNullOrEmpty(CollisionSound))
            {
                MasterAudio.PlaySound(CollisionSound);
            }

            // Uses the first contact point of the collision as the spot for the hit effects.
            CreateObject(col.contacts[0].point);
            OnHitEnter(col.gameObject);
        }
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (col)
        {
            if (!string.IsNullOrEmpty(CollisionSound))
            {
                MasterAudio.PlaySound(CollisionSound);
            }

            if (CreateHitObjectsOnMyPivot)
            {
                CreateObject(transform.position);
            }
            else
            {
                // Computes the midpoint between the two transforms. Example: this object at
                // (0,0,10) and the other at (2,0,10) gives (1,0,10).
                Vector3 diff = col.transform.position - transform.position;
                diff /= 2;
                CreateObject(transform.position + diff);
            }

            OnHitEnter(col.gameObject);
        }
    }

}
