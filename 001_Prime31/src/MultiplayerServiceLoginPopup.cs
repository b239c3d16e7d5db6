/*
 * Shows a login prompt whose button label and action depend on the platform, a saved
 * "FailedSignIns" count and the OS version. Away from iPhone, or with fewer than 3 failed
 * sign-ins, the button tries to sign in. Otherwise, on an OS below 10 it opens the "gamecenter:"
 * URL, and on later versions it only logs a warning. The label says login in the first two cases
 * and OK in the last.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerServiceLoginPopup : GenericPopupUI
{
    public Text buttonText;
    
    const int MAX_SIGN_IN_ATTEMPTS_IOS = 3;

    bool CanLogInAutomatically
    {
        get
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a device with no saved count is
            // treated as having no failures.
            return Application.platform != RuntimePlatform.IPhonePlayer ||
                PlayerPrefs.GetInt("FailedSignIns") < MAX_SIGN_IN_ATTEMPTS_IOS ||
                Helpers.OSVersion < new Version(10, 0);
        }
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        if (CanLogInAutomatically)
        {
            buttonText.text = Translation.Translate("GENERIC_BUTTON_LOGIN_TEXT");
        }
        else
        {
            buttonText.text = Translation.Translate("GENERIC_BUTTON_OK_TEXT");
        }
    }
    
    public void Login()
    {
        DoLogin();
        // The sign-in attempt happens even if the 0.1 s guard then keeps the popup open.
        ClosePopup();
    }

    void DoLogin()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer ||
                PlayerPrefs.GetInt("FailedSignIns") < MAX_SIGN_IN_ATTEMPTS_IOS)
        {
            Connection.I.TrySignIn(true);
        }
        else if (Helpers.OSVersion < new Version(10, 0))
        {
            // For example, an iPhone with 3 saved failures and OS 9.3 reaches this branch.
            Application.OpenURL("gamecenter:");
        }
        else
        {
            Debug.LogWarning("Attempt to log in has failed three times in a row: ignoring further attempts");
        }
    }
}
