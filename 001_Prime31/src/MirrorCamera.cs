/*
 * Renders the view mirrored left to right by flipping the projection's x axis before culling, and
 * inverts culling while rendering because the flip reverses triangle winding.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MirrorCamera : MonoBehaviour {


    Camera myCamera;

    void Start()
    {

        myCamera = GetComponent<Camera>();

    }

    void OnPreCull()
    {
        myCamera.ResetWorldToCameraMatrix();
        myCamera.ResetProjectionMatrix();
        myCamera.projectionMatrix = myCamera.projectionMatrix * Matrix4x4.Scale(new Vector3(-1, 1, 1));
    }

    void OnPreRender()
    {
        GL.invertCulling = true;
    }

    void OnPostRender()
    {
        GL.invertCulling = false;
    }
}
