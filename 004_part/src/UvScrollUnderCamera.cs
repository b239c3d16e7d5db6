/*
 * Shifts ScrollMaterial's main texture offset against the camera's movement each frame, scaled per
 * axis, so the texture appears to scroll under the camera.
 */
using UnityEngine;

[System.Serializable]
public class UvScrollUnderCamera : MonoBehaviour
{
    public Camera CameraToFollow;
    public Material ScrollMaterial;

    public float ScrollModX=1;
    public float ScrollModY=1;

    private Vector3 camShift;
    private Vector3 lastCameraPos;

    public void Update()
    {
        if (CameraToFollow && ScrollMaterial)
        {
            // lastCameraPos starts at zero, so on the first frame the shift is the camera's whole
            // position.
            camShift = CameraToFollow.transform.position - lastCameraPos;
            lastCameraPos = CameraToFollow.transform.position;
            Vector2 t = ScrollMaterial.mainTextureOffset;
            t.x += -camShift.x * ScrollModX * Time.deltaTime;
            t.y += -camShift.y * ScrollModY * Time.deltaTime;
            ScrollMaterial.SetTextureOffset("_MainTex", t);
        }
    }
}
