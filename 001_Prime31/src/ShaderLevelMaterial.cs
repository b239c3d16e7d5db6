/*
 * Swaps a mesh renderer's material slots for lower-tier materials when the device's graphics
 * shader level is below what a slot's default material needs. On enable, the slot list is sorted
 * by Index and each slot's fallback list by ShaderSupport ascending. For each slot whose
 * DefaultMaterialShaderLevel exceeds SystemInfo.graphicsShaderLevel, one fallback is chosen and
 * queued. The queued replacements are then written into the renderer's material array by slot
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class ShaderLevelMaterial : MonoBehaviour {

    [Serializable]
    public class ShaderTarget : IComparable<ShaderTarget> {
        public Material MeshMaterial;
        public int ShaderSupport;
        public int CompareTo(ShaderTarget other) {
            return ShaderSupport.CompareTo(other.ShaderSupport);
        }
    }
    [Serializable]
    public class MaterialIndex : IComparable<MaterialIndex> {
        public int Index;
        public Material DefaultMaterial;
        /// <summary>
        /// Slots whose level is at or below the device's level keep the renderer's existing
        /// material untouched.
        /// </summary>
        public int DefaultMaterialShaderLevel = 35;
        public List<ShaderTarget> FallBackMaterials = new List<ShaderTarget>();
        public int CompareTo(MaterialIndex other) {
            return Index.CompareTo(other.Index);
        }
    }
    public List<MaterialIndex> MaterialArray = new List<MaterialIndex>();
    void OnEnable () {
        var meshRenderer = gameObject.GetComponent<MeshRenderer>();
        //Driver enumeration gets a bit out of hand for nuance device support in runtime-
        //we check for what works and what is targeted up front.

        var graphicsSupport = SystemInfo.graphicsShaderLevel;
        Debug.Log("System graphicsShaderLevel: " + graphicsSupport);
        MaterialArray.Sort();
        var replaceMats = new List<KeyValuePair<int, Material>>();
        for (int i = 0; i < MaterialArray.Count; i++) {
            var mat = MaterialArray[i];
            mat.FallBackMaterials.Sort();
            // An empty fallback list never enters the loop below, so that slot is left as it is.
            if (mat.DefaultMaterialShaderLevel > graphicsSupport) {
                int j = 0;
                while (j < mat.FallBackMaterials.Count) {
                    // Walks up the ascending list while the next entry still fits, giving the
                    // highest supported fallback. For example, with fallbacks 20, 30 and 45 and a
                    // device level of 35, j moves to 30 and stops before 45. If even the first
                    // entry exceeds the device level, entry 0 is used anyway.
                    if (j + 1 < mat.FallBackMaterials.Count && mat.FallBackMaterials[j+1].ShaderSupport <= graphicsSupport) {
                        j++;
                        continue;
                    }
                    Debug.Log("Found shader level for object: " + mat.FallBackMaterials[j].ShaderSupport);
                    // Index is used directly as a position in the renderer's materials array, so
                    // it must be within that array's length.
                    replaceMats.Add(new KeyValuePair<int, Material>(mat.Index, mat.FallBackMaterials[j].MeshMaterial));
                    break;
                }
            }
        }
        // Renderer.materials hands back an array, so replacements are made on it and then assigned
        // back on the last line to take effect.
        var mats = meshRenderer.materials;
        foreach (var item in replaceMats) {
            mats[item.Key] = item.Value;
        }
        meshRenderer.materials = mats;
    }
}
