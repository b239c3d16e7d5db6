using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Prime31;
using Facebook;
using Facebook.Unity;

public class WebTestUI : MonoBehaviour {

	public InputField[] QueryTexts;
	public InputField ResponseText;
	
	private Dictionary<string, object> configMap;
	
	void OnEnable(){
		for (int i = 0; i < QueryTexts.Length; i++) {
			if (QueryTexts[i] != null) {
				QueryTexts[i].text=PlayerPrefs.GetString("HTMLQuery"+i,QueryTexts[i].text);
			}
		}
		Connection.I.GAuthed += ShowGAuth;
		#if !UNITY_WEBGL
		GPGManager.authenticationSucceededEvent += ProcessAndroidSignIn;
		GPGManager.authenticationFailedEvent += FailedToSignIn;
		#endif
	}

	void OnDisable(){
		Connection.I.GAuthed -= ShowGAuth;
		#if !UNITY_WEBGL
		GPGManager.authenticationSucceededEvent -= ProcessAndroidSignIn;
		GPGManager.authenticationFailedEvent -= FailedToSignIn;
		#endif
	}

	public void ClosePanel() {
		Destroy(gameObject);
	}
	#region UI_TEST-----------------------
	public void ShowHelpFAQ() {
	}

	public void ShowHelpChat() {
	}

	public void ResponseWriter(string response) {
		if (ResponseText != null) {
			ResponseText.text=response;
		}

	}
	#endregion
	
	#region GPG/GC
	public void CheckSign() {
		if (ResponseText != null) {
			if (Connection.I.IsSigned()) {
				ResponseText.text="User is signed in,\nname is "+Connection.I.UserName;
			} else {
				ResponseText.text="User is not signed in";
			}
		}
	}
	
	public void TrySignIn() {
		if (Connection.I.IsSigned()) {
			CheckSign();
		} else {
			ResponseText.text="Trying to sign in...";
			Connection.I.TrySignIn(false);
		}
	}
	public void TrySignOut() {
		if (Connection.I.IsSigned()) {
			ResponseText.text="Signing user out...";
			PlayGameServices.signOut();
		}
	}
	
	public void TryAuth() {
		if (Connection.I.IsSigned()) {
			ResponseText.text="Trying to authenticate...";
			Connection.I.TryAuthenticate();
		} else {
			ResponseText.text="User is not signed in, can't ask authentication.";
		}
	}


	public void ClearLog(){
		if (ResponseText != null) {
			ResponseText.text=string.Empty;
		}
	}

	#endregion
	//---GC/GPGS-----------------------------------
	
	#if !UNITY_WEBGL
	void ProcessIosSignIn() {}

	public void ProcessAndroidSignIn(string user) {
		ResponseText.text="User = " + user+" name = "+Connection.I.UserName;
	}

	public void iOSSignatureSuccess( Dictionary<string, string> myDictionary )
	{
	}
	
	#endif

	public void ShowGAuth(string s) {
		ResponseText.text=s;
	}

	#if !UNITY_WEBGL

	public void FailedToSignIn(string s) {
		ResponseText.text="Failed to sign in: " +s;
	}

	public void SignatureFailed(string s) {
		ResponseText.text="Signature failed: " +s;
	}
	#endif
	
	#region Connection
	public void SendAuth() {
		ResponseText.text="Sending game auth to our server...";
		Connection.I.SendAuth(ShowGAuth);
	}
	
	public void Reauth() {
		ResponseText.text="Reauthenticating...";
		Connection.I.Reauth();
	}
	#endregion
	
	#region FB/FBSocialHandling
	public void CheckFB() {
		if (FB.IsLoggedIn) {
			ResponseText.text="User is signed in FB.";
		} else {
			ResponseText.text="User is not signed in FB.";
		}
	}
	
	public void TryLoginFB() {
		if (Connection.I.IsLoggedFB()) {
			ResponseText.text="UserID "+AccessToken.CurrentAccessToken.UserId+" is logged in.";
		} else {
			ResponseText.text="Trying to log in FB...";
			Connection.I.TryLoginFB(null);
		}
	}
	public void TryLogoutFB() {
		if (FB.IsLoggedIn) {
			FB.LogOut();
		} else {
			CheckFB();
		}
	}
	
	public void FBLoginInformation(string s) {
		ResponseText.text="FB Login: "+ s;
	}

	public void FBGetAuth() {
		if (Connection.I.IsLoggedFB()) {
			ResponseText.text="Facebook:";
			ResponseText.text+="\nUserID: "+AccessToken.CurrentAccessToken.UserId;
			ResponseText.text+="\nTokenString: "+AccessToken.CurrentAccessToken.TokenString;
		} else {
			CheckFB();
		}
	}
	
	public void FBSendAuth() {
		ResponseText.text="Sending Facebook auth to our server...";
		Connection.I.FBSendAuth(ShowGAuth);
	}
	#endregion
	
	#region dump
	public void DumpCurrentCampaign()
	{
		LevelNodeHandler.I.Campaign.Data.Save(false);
		DataMaster.I.Difficulties.Save(false);
	}
	#endregion
	
	#region Facebook
	public void FindFriends() {
		FacebookHelper.I.TryLoadFriends(PrintFriends);
	}
	
	private void PrintFriends(bool aBool) {
		if (FacebookHelper.I.Friends != null) {
			ResponseText.text="Facebook Friends: ";
			foreach (FacebookUser user in FacebookHelper.I.Friends) {
				ResponseText.text+="\n"+user.name;
				ResponseText.text+="\n user id: "+user.userId;
				ResponseText.text+="\n scores: "+user.scores;
			}
		}
	}
	
	public void PostScores() {
		FacebookHelper.I.TryPostScores(DataMaster.I.CurrentPlayer.UnlockedLevels.Count,PrintScores);
	}
	
	public void FindScores() {
		FacebookHelper.I.TryLoadUser(PrintScores);
	}
	
	private void PrintScores(bool aValue) {
		if (aValue) {
			if (FacebookHelper.I.User != null) {
				ResponseText.text="Facebook User: ";
				ResponseText.text+="\n"+FacebookHelper.I.User.name;
				ResponseText.text+="\n user id: "+FacebookHelper.I.User.userId;
				ResponseText.text+="\n scores: "+FacebookHelper.I.User.scores;
			}
		}
	}
	#endregion
	#region pushtest
	public void PushNotification()
	{
		ResponseText.text="Failed to Create!";
		if (PushNotificationsHandler.I.CreateScheduledNotification(PushNotificationsHandler.Notifications.FuelTankFull,5, 0,string.Empty)) {
			ResponseText.text="Sent Successfully!";
		}
	}
	#endregion
}
