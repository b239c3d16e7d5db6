/*
 * Keeps one scene-wide instance in I. Later duplicates remove only this component, and
 * GetSpawnPoint returns this object's own transform.
 */
using UnityEngine;

public class BonnetSpawnPoint : MonoBehaviour {
    public static BonnetSpawnPoint I;
    private void Awake()
    {
        if (I == null)
            I = this;
        else
            Destroy(this);
    }
    public Transform GetSpawnPoint(){
        return transform;
    }
}
