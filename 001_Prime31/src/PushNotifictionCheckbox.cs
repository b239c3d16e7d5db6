/*
 * Binds a Toggle to one push-notification group. Setup shows the group's state and translated
 * name, and each change is written back to the group before all groups are saved.
 * SetInteractability greys the label and hides the checkmark while disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PushNotifictionCheckbox : MonoBehaviour
{
    public Text LabelText;

    PushNotificationsHandler.PushNotificationGroup myGroup;
    Toggle t;


    public void Setup(PushNotificationsHandler.PushNotificationGroup g)
    {
        // Without a group, or without a Toggle on this object, Setup returns before anything is
        // stored or subscribed.
        if (g == null)
            return;

        t = GetComponent<Toggle>();
        
        if (t == null)
        {
            return;
        }

        myGroup = g;
        
        translate();
        Translation.LanguageWasChanged += translate;


        // The state is set before the listener is added, so this initial value does not trigger a
        // save.
        t.isOn = g.allowed;
        t.onValueChanged.AddListener(onValueChanged);
    }

    void translate()
    {
        if(LabelText != null)
        {
            LabelText.text = Translation.Translate(myGroup.ID);
        }
    }

    void OnDestroy()
    {
            Translation.LanguageWasChanged -= translate;
    }

    void onValueChanged(bool b)
    {
        myGroup.allowed = b;
        PushNotificationsHandler.I.SavePushNotificationGroups();
    }

    public void SetInteractability(bool b)
    {
        t.interactable = b;

        if(b)
        {
            LabelText.color = t.colors.normalColor;
            // When enabled again, the checkmark follows the stored choice.
            t.graphic.enabled = (myGroup.allowed);
        }
        else
        {
            LabelText.color = t.colors.disabledColor;
            t.graphic.enabled = false;
        }
    }
}
