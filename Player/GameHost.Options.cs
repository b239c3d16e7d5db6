using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The options: the map's options button with the options panel prefab (volume sliders, language flag,
// notification checkboxes, the language, reset, link, contact and close buttons), the language popup, the pause menu's volumes
// and language button and the back key's pause menu, the notice popup that the first start shows after the
// language choice, the info and warning popups, and the confirm popup the reset asks through.
public static partial class GameHost
{
	/// <summary>The options' buttons and popups, as the player finds them.</summary>
	public static class OptionParts
	{
		public static Button Options, LanguageConfirm, PauseLanguage;
		public static Button[] Flags;
		public static LanguageSelectionPopup Language;
		public static GenericPopupUI Notice;
		/// <summary>The purchases notice, info, short info and warning popups.</summary>
		public static GenericPopupUI[] Popups;
	}

	static partial void AddOptionParts(GameObject ui)
	{
		Resources.Register("Options/PushNotificationCheckbox", () =>
		{
			var go = new GameObject("PushNotificationCheckbox");
			go.AddComponent<Toggle>();
			go.AddComponent<PushNotifictionCheckbox>().LabelText = Make("Label", go.transform).AddComponent<Text>();
			return go;
		});
		Resources.Register("Options/OptionsPanel", () =>
		{
			var o = new GameObject("OptionsPanel").AddComponent<OptionsPanelUI>();
			o.VolumeSFXSlider = Make("VolumeSFXSlider", o.transform).AddComponent<Slider>();
			o.VolumeMusicSlider = Make("VolumeMusicSlider", o.transform).AddComponent<Slider>();
			o.CurrentLanguageImage = Make("CurrentLanguageImage", o.transform).AddComponent<Image>();
			o.VersionText = Make("VersionText", o.transform).AddComponent<Text>();
			o.CheckBoxPlacementObject = Make("Notifications", o.transform);
			o.PushNotifictionCheckboxPrefab = Resources.Load<GameObject>("Options/PushNotificationCheckbox");
			MakeButton("LanguageButton", o.transform, o.OpenLanguageSelection);
			MakeButton("ResetButton", o.transform, UnityEngine.Object.FindObjectOfType<DataMaster>().PlayerProgressResetConfirm);
			// The link opens its address in the player's language (Translations.json), the contact button a mail; placeholder addresses.
			UnityEventTools.AddStringPersistentListener(Make("PrivacyButton", o.transform).AddComponent<Button>().onClick, o.OpenLocalizedUrl, "ID_OPTIONS_PRIVACY_URL");
			UnityEventTools.AddStringPersistentListener(Make("ContactButton", o.transform).AddComponent<Button>().onClick, o.SendMail, "mailto:support@example.com?subject=Feedback");
			// Closing hides the panel, which saves the settings and destroys it; the back key does the same.
			var close = Make("CloseButton", o.transform).AddComponent<Button>();
			UnityEventTools.AddBoolPersistentListener(close.onClick, o.gameObject.SetActive, false);
			o.gameObject.AddComponent<FullScreenUI>();
			UnityEventTools.AddBoolPersistentListener(Add<BackUIElement>(o.gameObject, "BackUIElement").OnGoBackEvent, o.gameObject.SetActive, false);
			return o.gameObject;
		});

		var gameUI = ui.GetComponentInChildren<GameUI>(true);
		gameUI.OptionsPanelPrefab = Resources.Load<GameObject>("Options/OptionsPanel");
		OptionParts.Options = Make("OptionsButton", gameUI.MapScreenPanel.transform).AddComponent<Button>();
		UnityEventTools.AddBoolPersistentListener(OptionParts.Options.onClick, gameUI.CreateOptionsPanel, false);

		// Hidden until opened; a flag button for each language of the table.
		var language = Add<LanguageSelectionPopup>(Panel("LanguageSelectionPopup", ui));
		language.LanguageFlagSprites = new[] { new Sprite(), new Sprite() };
		OptionParts.Flags = new Button[language.LanguageFlagSprites.Length];
		for (int i = 0; i < OptionParts.Flags.Length; i++)
		{
			OptionParts.Flags[i] = Make("Flag" + (i + 1), language.transform).AddComponent<Button>();
			UnityEventTools.AddIntPersistentListener(OptionParts.Flags[i].onClick, language.SelectLanguage, i + 1);
		}
		OptionParts.LanguageConfirm = MakeButton("ConfirmButton", language.transform, language.Confirm);
		language.CancelButton = MakeButton("CancelButton", language.transform, language.Cancel).gameObject;
		language.ConsentAgeRoot = Make("ConsentAge", language.transform);
		ui.GetComponent<UIHelper>().LanguageSelectionPopup = OptionParts.Language = language;

		// The pause menu: its volume sliders and language button, and the back key, which pauses a level and resumes it.
		var pause = Add<GameUIPausePanel>(gameUI.GamePausedPanel);
		pause.VolumeSFXSlider = Make("VolumeSFXSlider", pause.transform).AddComponent<Slider>();
		pause.VolumeMusicSlider = Make("VolumeMusicSlider", pause.transform).AddComponent<Slider>();
		pause.CurrentLanguageImage = Make("CurrentLanguageImage", pause.transform).AddComponent<Image>();
		OptionParts.PauseLanguage = MakeButton("LanguageButton", pause.transform, pause.OpenLanguageSelection);
		var backPause = Add<BackPauseMenu>(gameUI.GamePausedPanel, "BackPauseMenu");
		UnityEventTools.AddBoolPersistentListener(backPause.OnInactiveEvent, gameUI.SetPause, true);
		UnityEventTools.AddBoolPersistentListener(backPause.OnActiveEvent, gameUI.SetPause, false);

		// Popups start active: their Start subscribes and hides them. The back key closes them as their own
		// answer would: a notice (purchases, info, warning) as read, the question (the reset's, and the online
		// part's) as no.
		string[] ids = { "POPUP_IAP_TOS_INFO", "POPUP_INFO", "POPUP_INFO_MIN", "POPUP_WARNING" };
		OptionParts.Popups = new GenericPopupUI[ids.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			var popup = OptionParts.Popups[i] = Add<GenericPopupUI>(Make(ids[i], ui.transform));
			popup.MyID = ids[i];
			popup.ourUIText = Make("Text", popup.transform).AddComponent<OurUIText>();
			MakeButton("OkButton", popup.transform, popup.TryClosePopup);
			BackPopup(popup.gameObject, popup.TryClosePopup);
		}
		OptionParts.Notice = OptionParts.Popups[0];
		var confirm = Add<ConfirmPopupUI>(Make("ConfirmPopup", ui.transform));
		confirm.MyID = "CONFIRM_DEFAULT";
		confirm.ourUIText = Make("Text", confirm.transform).AddComponent<OurUIText>();
		BackPopup(confirm.gameObject, confirm.No);
	}

	static void BackPopup(GameObject popup, UnityAction onBack)
	{
		popup.AddComponent<FullScreenUI>();
		UnityEventTools.AddVoidPersistentListener(Add<BackUIElement>(popup, "BackUIElement").OnGoBackEvent, onBack);
	}
}
