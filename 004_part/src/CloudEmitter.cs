/*
 * Emits one burst from the attached legacy ParticleEmitter every HeightCheckInterval seconds, but
 * only while the object is above CloudMinHeight. The polling coroutine runs only if that component
 * is present.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class CloudEmitter : MonoBehaviour
{
    public float CloudMinHeight = 30f;
    public float HeightCheckInterval = 2f;
    private ParticleEmitter p;
    private Transform t;

    public virtual void Start()
    {
        t = gameObject.transform;
        p = GetComponent<ParticleEmitter>();
        if (p)
            StartCoroutine(checkHeight());
    }

    public virtual IEnumerator checkHeight()
    {
        while (p != null)
        {
            if (t.position.y > CloudMinHeight)
            {
                p.Emit();
            }
            yield return new WaitForSeconds(HeightCheckInterval);
        }
    }
}
