/*
 * Shows a failure message and icon described by FailureInfo. SetTip fills in and shows the tip and
 * returns a hide callback through its ref parameter, and Update keeps the tip among the last two
 * siblings of its parent.
 */
using UnityEngine;
using UnityEngine.UI;



public class FailureTip : MonoBehaviour
{
    public Image TitleIcon;
    public Text FailureText;

    private void Update()
    {
        int count=this.transform.parent.childCount;

        // For example, with 5 children, a tip at index 1 moves to index 3, just before the last
        // child.
        if (this.transform.GetSiblingIndex()<count-2)
        {
            transform.SetSiblingIndex(count-2);
        }
    }


    public virtual void SetTip(FailureInfo info, ref Delegator.Action onDisable)
    {

        if (FailureText) FailureText.text=Translation.Translate(info.Message);
        if (TitleIcon) TitleIcon.sprite=info.FlavorIcon;

        this.gameObject.SetActive(true);
        transform.SetAsLastSibling();

        // The caller gets this callback and calls it later to hide the tip.
        onDisable=DoThingsOnDisable;
    }

    void DoThingsOnDisable()
    {
        this.gameObject.SetActive(false);
    }
}

[System.Serializable]
public class FailureInfo{
    public System.Type MyType = typeof(FailureTip);
    public Sprite FlavorIcon;

    public string Message;

}
