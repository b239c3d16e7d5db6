/*
 * Tags a UI object as full screen and/or unlock-blocking, and registers it with UIHelper only
 * while the object is enabled.
 */
using UnityEngine;

public class FullScreenUI : MonoBehaviour
{
    [System.Flags]
    public enum UIFLAG
    {
        FULLSCREEN = 1,
        BLOCKUNLOCKS = 2
    }

    [BitMask]
    public UIFLAG UIFlags = UIFLAG.FULLSCREEN;

    public bool IsValid(UIFLAG mask)
    {
        // True if any masked flag is set: flags FULLSCREEN and mask FULLSCREEN|BLOCKUNLOCKS give
        // 1, so the result is true.
        return 0 < (UIFlags & mask);
    }

    public bool IsUnlockBlock
    {
        // Unlike IsValid, this property needs this one flag itself.
        get { return (UIFlags & UIFLAG.BLOCKUNLOCKS) == UIFLAG.BLOCKUNLOCKS; }
    }

    public bool IsFullScreenMask
    {
        get { return (UIFlags & UIFLAG.FULLSCREEN) == UIFLAG.FULLSCREEN; }
    }

    void OnEnable()
    {
        UIHelper.I.RegisterFullScreenUI(this);
    }

    void OnDisable()
    {
        UIHelper.I.UnreigsterFullScreenUI(this);
    }
}
