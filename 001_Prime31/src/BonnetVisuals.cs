/*
 * Places and skins a bonnet. SetBonnetPosition prefers the shared BonnetSpawnPoint over the passed
 * transform, parents the bonnet to it and copies its world pose. SetBonnetMaterial swaps the
 * material only when a material, a renderer and at least one renderer slot exist.
 */
using UnityEngine;

public class BonnetVisuals : MonoBehaviour {
    public MeshRenderer MyMeshRenderer;
    void SetBonnetPosition(Transform t){
        
        Transform spawnPoint = t;
        if (BonnetSpawnPoint.I != null){
            spawnPoint = BonnetSpawnPoint.I.GetSpawnPoint();
        }
        
        if (spawnPoint != null)
        {
            // Passing false keeps the old local values, so the following lines set the pose to
            // match the spawn point.
            transform.SetParent(spawnPoint, false);
            transform.localRotation = spawnPoint.localRotation;
            transform.position = spawnPoint.position;
            transform.rotation = spawnPoint.rotation;
        }
    }

    void SetBonnetMaterial(Material m){
        if (m != null && MyMeshRenderer != null && MyMeshRenderer.materials.Length > 0){
            MyMeshRenderer.material = m;
        }
        
    }
}
