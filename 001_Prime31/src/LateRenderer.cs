/*
 * After its camera renders, waits for the end of the frame and then submits the target mesh at the
 * target object's position and rotation with its own material.
 */
using UnityEngine;
using System.Collections;
[RequireComponent(typeof(Camera))]
public class LateRenderer : MonoBehaviour {
    public GameObject TargetObject;
    public Mesh TargetMesh;
    public MeshRenderer TargetMeshRenderer;
    public Material MyMaterial;
    private Camera myCamera;

    // Use this for initialization
    void Awake() {
        myCamera = gameObject.GetComponent(typeof(Camera)) as Camera;
    }

    IEnumerator OnPostRender() {
        yield return new WaitForEndOfFrame();
        // Passing layer 0 and this camera restricts the submitted mesh to this camera alone.
        Graphics.DrawMesh(TargetMesh, TargetObject.transform.position, TargetObject.transform.rotation, MyMaterial, 0, myCamera);
    }
}
