/*
 * Plays the chosen MasterAudio sound group when the Toggle or Button on the same GameObject is
 * used. Start hooks whichever it finds, and removes this component if there is neither.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class OnClickAudioUI : MonoBehaviour
{
    Button butt;
    Toggle togg;

    [Header("This works only on Button & Toggle atm")]
    [SoundGroup]
    public string ClickSound = "select_01";

    // Use this for initialization
    void Start()
    {
        butt = gameObject.GetComponent<Button>();
        togg = gameObject.GetComponent<Toggle>();

        // The Toggle is checked first, so an object with both a Toggle and a Button plays only on
        // value changes, not on clicks.
        if (togg)
        {
            togg.onValueChanged.AddListener(onValueChanged);
        }
        else if (butt)
        {
            butt.onClick.AddListener(OnClick);
        }
        else
        {
            Debug.LogError("No point for me to hang here x_x");
            Destroy(this);
        }
    }

    /// <summary>
    /// Fires on both checking and unchecking, so the sound plays either way.
    /// </summary>
    void onValueChanged(bool v)
    {
        MasterAudio.PlaySound(ClickSound);
    }

    public void OnClick()
    {
        MasterAudio.PlaySound(ClickSound);
    }
}
