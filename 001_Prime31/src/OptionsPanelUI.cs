/*
 * Runs an options panel. On Start it binds the SFX and music sliders to DataMaster settings, shows
 * the app version and the current-language flag, and spawns one checkbox per push-notification
 * group. Start subscribes to Translation.LanguageWasChanged, and saveOptions unsubscribes.
 * saveOptions runs on OnDisable, saves the settings and destroys the panel object, so disabling
 * the panel ends it. The other public methods serve UI events: links, support mail, language
 * selection and image colours.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OptionsPanelUI : MonoBehaviour
{
    public Text VersionText;

    public GameObject OptionsPanel;
    public GameObject SoundSettingsPanel;
    public GameObject CreditsPanel;
    public GameObject LegalPanel;
    
    public Image CurrentLanguageImage;

    public Slider VolumeSFXSlider;
    public Slider VolumeMusicSlider;
    public GameObject DefaultActiveTab;

    private GameObject activeTab;

    public Toggle PushNotificationPanelToggle;
    public GameObject PushNotifictionCheckboxPrefab;
    public GameObject CheckBoxPlacementObject;
    /// <summary>
    /// Keeps the spawned checkboxes so setInteraction can update them all.
    /// </summary>
    private List<PushNotifictionCheckbox> chkBx;

    // Use this for initialization
    void Start()
    {
        chkBx = new List<PushNotifictionCheckbox>();

        activeTab = DefaultActiveTab;

        Translation.LanguageWasChanged += languageChanged;
        // Called once directly so the flag is correct before any change event arrives.
        languageChanged();

        if (VolumeSFXSlider != null)
        {
            VolumeSFXSlider.onValueChanged.AddListener(DataMaster.I.onSFXVolumeChanged);
            // Setting value fires the listener only if the value actually changes. The explicit
            // call below still applies the stored volume when it doesn't.
            VolumeSFXSlider.value = DataMaster.I.Settings.SFXVolume;
            DataMaster.I.onSFXVolumeChanged(DataMaster.I.Settings.SFXVolume);
        }

        if (VolumeMusicSlider != null)
        {
            VolumeMusicSlider.onValueChanged.AddListener(DataMaster.I.onMusicVolumeChanged);
            VolumeMusicSlider.value = DataMaster.I.Settings.MusicVolume;
            DataMaster.I.onMusicVolumeChanged(DataMaster.I.Settings.MusicVolume);
        }

        if (VersionText != null)
        {
            VersionText.text = "" + Application.version;
        }

        createNotificationBoxes();
    }

    void OnDisable()
    {
        saveOptions();
    }

    void saveOptions()
    {
        Translation.LanguageWasChanged -= languageChanged;
        DataMaster.I.SaveSettings();

        // The panel cannot be re-enabled after this; it has to be instantiated again.
        Destroy(gameObject);
    }

    #region common

    public void OpenLocalizedUrl(string uri_id)
    {
        OpenUrl(Translation.Translate(uri_id));
    }
    public void SendMail(string s)
    {
        // s must already hold a mailto address with a query, because the body is joined with "&".
        // For example, "...?subject=Hi" becomes "...?subject=Hi&body=...".
        s += "&body=\n\nMy device: " + SystemInfo.deviceModel + "\nOS: " + SystemInfo.operatingSystem + "\nShaders: " + SystemInfo.graphicsShaderLevel + "\nApp version: " + Application.version + "\n";
        
		// Escapes the whole string, so newlines become %0A and spaces %20.
		s = System.Uri.EscapeUriString(s);

        OpenUrl(s);
    }
    public void OpenUrl(string uri)
    {
        Application.OpenURL(uri);
    }

    public void OpenLanguageSelection()
    {
        UIHelper.OpenLanguageSelection(null, true, false);
    }

    private void languageChanged()
    {
        if (CurrentLanguageImage != null)
        {
            var cl = Translation.I.CurrentLanguage;

            // Language ids start at 1: id cl uses sprite cl-1. For example, cl 3 needs at least 3
            // sprites and uses index 2. Id 0 and out-of-range ids keep the current sprite.
            if (UIHelper.I.LanguageSelectionPopup != null && UIHelper.I.LanguageSelectionPopup.LanguageFlagSprites != null && UIHelper.I.LanguageSelectionPopup.LanguageFlagSprites.Length >= cl && cl > 0)
            {
                CurrentLanguageImage.sprite = UIHelper.I.LanguageSelectionPopup.LanguageFlagSprites[cl - 1];
            }
        }
    }

    #endregion

    private void createNotificationBoxes()
    {
        if (CheckBoxPlacementObject != null && PushNotifictionCheckboxPrefab != null)
        {
            if (PushNotificationsHandler.I.PushNotificationGroups != null)
            {
                foreach (var group in PushNotificationsHandler.I.PushNotificationGroups)
                {
                    // Groups with an empty ID get no checkbox.
                    if (group.ID != string.Empty)
                    {
                        var obj = Instantiate(PushNotifictionCheckboxPrefab, CheckBoxPlacementObject.transform, false);
                        if (obj != null)
                        {
                            var pn = obj.GetComponent<PushNotifictionCheckbox>();
                            pn.Setup(group);
                            chkBx.Add(pn);
                        }
                    }
                }
            }
        }
    }

    public void DisablingAllValueChanged(bool b)
    {
    }

    private void setInteraction(bool b)
    {
        foreach (var item in chkBx)
        {
            // A checkbox is interactive only when b is true and the manager allows notifications.
            item.SetInteractability(b && PushNotificationsManager.I.IsNotificationsAllowed);
        }
    }

    public void DoYourThingAfterInstantiate()
    {        
        if (PushNotificationPanelToggle != null)
        {
            PushNotificationPanelToggle.isOn = true;
        }
    }

    public void SetBlack(Image i)
    {
        i.color = Color.black;
    }
    public void SetWhite(Image i)
    {
        i.color = Color.white;
    }
}
