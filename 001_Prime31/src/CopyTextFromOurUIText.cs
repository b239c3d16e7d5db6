/*
 * Mirrors an OurUIText onto this object's Text: Awake subscribes to the source's OnTextChanged
 * event, and each new string is copied over.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class CopyTextFromOurUIText : MonoBehaviour
{
    public OurUIText CopyTextFrom;
    Text mText;

    private void Awake()
    {
        mText = GetComponent<Text>();
        // This check blocks a component from subscribing to itself; otherwise nothing is copied
        // and only an error is logged.
        if (CopyTextFrom && mText && CopyTextFrom != mText) 
        {
            CopyTextFrom.OnTextChanged += onTextChanged;
        }
        else
            Debug.LogError(string.Format("mText is null={0} CopyFrom is null={1}", mText == null, CopyTextFrom == null));
    }

    private void OnDestroy()
    {
        if (CopyTextFrom)
            CopyTextFrom.OnTextChanged -= onTextChanged;
    }

    void onTextChanged(string text) {
        mText.text = text;
    }
}
