using UnityEngine;

/// <summary>
/// Base for all popups. It records when the popup was enabled and refuses to close it during the
/// first 0.1 s.
/// </summary>
public abstract class PopupBaseUI : MonoBehaviour
{
    [DarkTonic.MasterAudio.SoundGroup]
    public string onEnableSound;
    float enabledTime;
    const float minimumDelayBeforeClosingIsPossible = 0.1f;

    protected virtual void OnEnable()
    {
        // Time.time does not advance while Time.timeScale is 0, so the delay only runs out while
        // the game clock moves.
        enabledTime = Time.time;
    }

    protected void PopupSound()
    {
        DarkTonic.MasterAudio.MasterAudio.PlaySound(onEnableSound);
    }

    /// <summary>
    /// Closes this popup.
    /// </summary>
    // Pressed when clicked
    public void ClosePopup()
    {
        if (!canClose())
        {
            return;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Check to see if enough time has passed to allow closing the popup.
    /// </summary>
    protected bool canClose()
    {
        // The comparison is strict. For example, a popup enabled at 5.0 s can close only once
        // Time.time is past 5.1 s.
        if (Time.time > enabledTime + minimumDelayBeforeClosingIsPossible)
        {
            return true;
        }
        return false;
    }
}
