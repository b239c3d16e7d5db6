using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The options: the map's options button with the options panel prefab (volume sliders, language flag,
// notification checkboxes), the language popup, the pause menu's volumes and the back key's pause menu, the
// notice popup that the first start shows after the language choice and the confirm popup the reset asks through.
public static partial class GameHost
{
	/// <summary>The options' buttons and popups, as the player finds them.</summary>
	public static class OptionParts
	{
		public static Button Options, LanguageConfirm;
		public static Button[] Flags;
		public static LanguageSelectionPopup Language;
		public static GenericPopupUI Notice;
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
			o.gameObject.AddComponent<FullScreenUI>();
			return o.gameObject;
		});

		var gameUI = ui.GetComponentInChildren<GameUI>(true);
		gameUI.OptionsPanelPrefab = Resources.Load<GameObject>("Options/OptionsPanel");
		OptionParts.Options = OptionButton("OptionsButton", gameUI.MapScreenPanel.transform, () => gameUI.CreateOptionsPanel(false));

		// Hidden until opened; a flag button for each language of the table.
		var language = Add<LanguageSelectionPopup>(Panel("LanguageSelectionPopup", ui));
		language.LanguageFlagSprites = new[] { new Sprite(), new Sprite() };
		OptionParts.Flags = new Button[language.LanguageFlagSprites.Length];
		for (int i = 0; i < OptionParts.Flags.Length; i++)
		{
			int number = i + 1;
			OptionParts.Flags[i] = OptionButton("Flag" + number, language.transform, () => language.SelectLanguage(number));
		}
		OptionParts.LanguageConfirm = OptionButton("ConfirmButton", language.transform, language.Confirm);
		language.CancelButton = OptionButton("CancelButton", language.transform, language.Cancel).gameObject;
		language.ConsentAgeRoot = Make("ConsentAge", language.transform);
		ui.GetComponent<UIHelper>().LanguageSelectionPopup = OptionParts.Language = language;

		// The pause menu: its volume sliders, and the back key, which pauses a level and resumes it.
		var pause = Add<GameUIPausePanel>(gameUI.GamePausedPanel);
		pause.VolumeSFXSlider = Make("VolumeSFXSlider", pause.transform).AddComponent<Slider>();
		pause.VolumeMusicSlider = Make("VolumeMusicSlider", pause.transform).AddComponent<Slider>();
		pause.CurrentLanguageImage = Make("CurrentLanguageImage", pause.transform).AddComponent<Image>();
		var backPause = Add<BackPauseMenu>(gameUI.GamePausedPanel, "BackPauseMenu");
		backPause.OnInactiveEvent.AddListener(() => gameUI.SetPause(true));
		backPause.OnActiveEvent.AddListener(() => gameUI.SetPause(false));

		// Popups start active: their Start subscribes and hides them. The back key closes them as their own
		// answer would: the notice as read, the question (the reset's, and the online part's) as no.
		var notice = Make("IAPNoticePopup", ui.transform);
		OptionParts.Notice = Add<GenericPopupUI>(notice);
		OptionParts.Notice.MyID = "POPUP_IAP_TOS_INFO";
		OptionParts.Notice.ourUIText = Make("Text", notice.transform).AddComponent<OurUIText>();
		OptionButton("OkButton", notice.transform, OptionParts.Notice.TryClosePopup);
		BackPopup(notice, OptionParts.Notice.TryClosePopup);
		var confirm = Add<ConfirmPopupUI>(Make("ConfirmPopup", ui.transform));
		confirm.MyID = "CONFIRM_DEFAULT";
		confirm.ourUIText = Make("Text", confirm.transform).AddComponent<OurUIText>();
		BackPopup(confirm.gameObject, confirm.No);
	}

	static void BackPopup(GameObject popup, UnityAction onBack)
	{
		popup.AddComponent<FullScreenUI>();
		Add<BackUIElement>(popup, "BackUIElement").OnGoBackEvent.AddListener(onBack);
	}

	static Button OptionButton(string name, Transform parent, UnityAction onClick)
	{
		var button = Make(name, parent).AddComponent<Button>();
		button.onClick.AddListener(onClick);
		return button;
	}
}
