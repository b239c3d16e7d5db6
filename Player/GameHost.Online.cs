using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// The online part: the sign-in button and the popup a failed sign-in offers, the connecting popup, the confirm popup
// the server save asks through, the share popup, and the debug button with the server test panel it opens.
public static partial class GameHost
{
	/// <summary>The online buttons and panels, as the player finds them.</summary>
	public static class OnlineParts
	{
		public static Button SignIn, PopupLogin, ConnectingCancel, ConfirmYes, ConfirmNo, DebugButton;
		public static MultiplayerServiceLoginPopup LoginPopup;
		public static ConnectionPopup Connecting;
		public static ConfirmPopupUI Confirm;
		public static WebTestUI TestPanel;
	}

	static partial void AddOnlineParts(GameObject ui)
	{
		var login = Add<PlatformLoginButtonUI>(Make("PlatformLoginButton", ui.transform));
		login.LoginImage = Make("LoginImage", login.transform).AddComponent<Image>();
		login.GooglePlayIcon = new Sprite();
		login.GameCenterIcon = new Sprite();
		login.PlayServices = Make("PlayServices", login.transform);
		login.FacebookButton = Make("FacebookButton", login.transform);
		login.RestorePurchasesButton = Make("RestorePurchasesButton", login.transform);
		OnlineParts.SignIn = OnlineButton(login.PlayServices, login.GooglePlay);

		// Popups start active: their Start subscribes and hides them.
		var popup = Make("MultiplayerServiceLoginPopup", ui.transform);
		popup.SetActive(false);
		OnlineParts.LoginPopup = Add<MultiplayerServiceLoginPopup>(popup);
		OnlineParts.LoginPopup.MyID = "POPUP_MULTIPLAYER_LOGIN";
		OnlineParts.LoginPopup.buttonText = Make("ButtonText", popup.transform).AddComponent<Text>();
		OnlineParts.PopupLogin = OnlineButton(OnlineParts.LoginPopup.buttonText.gameObject, OnlineParts.LoginPopup.Login);
		popup.SetActive(true);

		OnlineParts.Connecting = Add<ConnectionPopup>(Make("ConnectingPopup", ui.transform));
		OnlineParts.ConnectingCancel = OnlineButton(Make("CancelButton", OnlineParts.Connecting.transform), OnlineParts.Connecting.OnCancelClicked);
		ui.GetComponent<UIHelper>().ConnectingPopup = OnlineParts.Connecting;

		// The confirm popup the server save and the update prompts ask through, unless another part holds one.
		OnlineParts.Confirm = System.Array.Find(ui.GetComponentsInChildren<ConfirmPopupUI>(true), c => c.MyID == "CONFIRM_DEFAULT");
		if (OnlineParts.Confirm == null)
		{
			OnlineParts.Confirm = Add<ConfirmPopupUI>(Make("ConfirmPopup", ui.transform));
			OnlineParts.Confirm.MyID = "CONFIRM_DEFAULT";
			OnlineParts.Confirm.ourUIText = Make("Text", OnlineParts.Confirm.transform).AddComponent<OurUIText>();
		}
		OnlineParts.ConfirmYes = OnlineButton(Make("YesButton", OnlineParts.Confirm.transform), OnlineParts.Confirm.Yes);
		OnlineParts.ConfirmNo = OnlineButton(Make("NoButton", OnlineParts.Confirm.transform), OnlineParts.Confirm.No);

		Resources.Register("Online/FbPopup", () =>
		{
			var share = new GameObject("FbPopup").AddComponent<FbPopupUI>();
			share.MessageText = Make("MessageText", share.transform).AddComponent<Text>();
			OnlineButton(Make("ShareButton", share.transform), share.Share);
			OnlineButton(Make("CloseButton", share.transform), share.Close);
			return share.gameObject;
		});
		Add<WebShare>(Make("WebShare", ui.transform)).PopupPrefab = Resources.Load<FbPopupUI>("Online/FbPopup");

		// The game UI's debug panel is the server test panel, which its debug button opens; GameUI.Start removes both.
		var gameUI = ui.GetComponentInChildren<GameUI>(true);
		var test = gameUI.DebugPanel = Panel("WebTestPanel", gameUI.gameObject);
		OnlineParts.TestPanel = Add<WebTestUI>(test);
		OnlineParts.TestPanel.QueryTexts = new InputField[0];
		OnlineParts.TestPanel.ResponseText = Make("ResponseText", test.transform).AddComponent<InputField>();
		OnlineButton(Make("CloseButton", test.transform), OnlineParts.TestPanel.ClosePanel);
		gameUI.DebugButton = Make("DebugButton", gameUI.transform);
		OnlineParts.DebugButton = gameUI.DebugButton.AddComponent<Button>();
		UnityEventTools.AddBoolPersistentListener(OnlineParts.DebugButton.onClick, test.SetActive, true);
	}

	static Button OnlineButton(GameObject go, UnityAction onClick)
	{
		var button = go.AddComponent<Button>();
		UnityEventTools.AddVoidPersistentListener(button.onClick, onClick);
		return button;
	}
}
