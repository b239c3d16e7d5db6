/*
 * Removes the CullLayer layers from the camera's culling mask while UIHelper reports full-screen
 * UI, and restores the mask saved on enable when the state clears or the component is disabled.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FullScreenUIStateChanged : MonoBehaviour
{
    public LayerMask CullLayer;

    int defaultLayer;
    Camera cam;

    void inititialize()
    {
        cam = GetComponent<Camera>();
        // The mask is saved at each enable, so later changes made outside this component become
        // the new default.
        defaultLayer = cam.cullingMask;

        // Applies the current state right away, because events raised while the component was
        // disabled were missed.
        fullScreenUIStateChanged(UIHelper.I.IsFullScreenUI);
    }

    void OnEnable()
    {
        inititialize();
        UIHelper.OnFullScreenUIChanged += fullScreenUIStateChanged;
    }

    void OnDisable()
    {
        UIHelper.OnFullScreenUIChanged -= fullScreenUIStateChanged;
        cam.cullingMask = defaultLayer;
    }

    void fullScreenUIStateChanged(bool value)
    {
        if (value)//culling full screen ui!
        {
            // For example, default 1011 with CullLayer 0010 gives 1001.
            cam.cullingMask = defaultLayer & ~CullLayer.value;

        }
        else
        {
            cam.cullingMask = defaultLayer;
        }
    }
}
