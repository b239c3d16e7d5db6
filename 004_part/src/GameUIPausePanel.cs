/*
 * Runs the pause menu. Start wires the sound-effect and music sliders to DataMaster's volume
 * handlers, loads the saved volumes into them and applies those volumes once. Each time the panel
 * is enabled it moves to the top of its sibling order and hides debug objects. It shows the
 * restart and map buttons only after the basic tutorial, then refreshes the language flag.
 * Disabling the panel saves the settings. The language popup calls languageChanged back when a
 * language is picked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class GameUIPausePanel : MonoBehaviour
{
    public GameObject RestartButton;
    public GameObject MapButton;
    public GameObject DebugObjectsHolder;
    public Slider VolumeSFXSlider;
    public Slider VolumeMusicSlider;
    public Image CurrentLanguageImage;
    public GameUIPausePanel()
    {
    }
    public virtual void Start()
    {
        if (VolumeSFXSlider != null)
        {
            // Setting a slider's value fires onValueChanged only when it differs from the current
            // value, so the direct call afterwards makes sure the stored volume is applied either
            // way.
            VolumeSFXSlider.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<float>(DataMaster.I.onSFXVolumeChanged));
            VolumeSFXSlider.value = DataMaster.I.Settings.SFXVolume;
            DataMaster.I.onSFXVolumeChanged(DataMaster.I.Settings.SFXVolume);
        }
        if (VolumeMusicSlider != null)
        {
            VolumeMusicSlider.onValueChanged.AddListener(new UnityEngine.Events.UnityAction<float>(DataMaster.I.onMusicVolumeChanged));
            VolumeMusicSlider.value = DataMaster.I.Settings.MusicVolume;
            DataMaster.I.onMusicVolumeChanged(DataMaster.I.Settings.MusicVolume);
        }
    }
    public virtual void OnEnable()
    {
        GameUIPausePanel a = this;
        // Being the last sibling draws this panel over the other UI under the same parent.
        this.transform.SetAsLastSibling();
        if (DebugObjectsHolder != null)
        {
            DebugObjectsHolder.SetActive(false);
        }
        if (!TutorialManager.I.BasicTutorialIsOver())
        {
            if (RestartButton != null)
            {
                RestartButton.SetActive(false);
            }
            if (MapButton != null)
            {
                MapButton.SetActive(false);
            }
        }
        else
        {
            if (RestartButton != null)
            {
                RestartButton.SetActive(true);
            }
            if (MapButton != null)
            {
                MapButton.SetActive(true);
            }
        }
        a.languageChanged();
    }
    public virtual void OnDisable()
    {
        DataMaster.I.SaveSettings();
    }
    public virtual void CloaseSelf()
    {
        this.gameObject.SetActive(false);
    }
    public virtual void OpenLanguageSelection()
    {
        UIHelper.OpenLanguageSelection(new Delegator.Action(this.languageChanged), true, false);
    }
    private void languageChanged()
    {
        if (this.CurrentLanguageImage != null)
        {
            int a = Translation.I.CurrentLanguage;
            if (UIHelper.I.LanguageSelectionPopup != null && UIHelper.I.LanguageSelectionPopup.LanguageFlagSprites != null)
            {
                // Language indices are treated as 1-based: language a uses sprite a-1, so 4 reads
                // element 3. The Length >= a check keeps a-1 in range, and a value of 0 leaves the
                // image unchanged.
                if (UIHelper.I.LanguageSelectionPopup.LanguageFlagSprites.Length >= a)
                {
                    if (a > 0)
                    {
                        this.CurrentLanguageImage.sprite = UIHelper.I.LanguageSelectionPopup.LanguageFlagSprites[a - 1];
                    }
                }
            }
        }
    }
    public virtual void Main()
    {
    }
}
