/*
 * Sets up the login area. It hides the Facebook button without consent, puts the Google Play icon
 * on the login image, shows the play-services object when that image exists, and hides the
 * restore-purchases button. The public methods are button handlers: open the store page, sign in
 * or out of Play Services, and restore purchases.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlatformLoginButtonUI : MonoBehaviour
{
    public Sprite GooglePlayIcon;
    public Sprite GameCenterIcon;
    public Image LoginImage;
	public GameObject RestorePurchasesButton;

    public GameObject PlayServices;
    public GameObject FacebookButton;

	// Use this for initialization
	void Start ()
    {
        if (FacebookButton && !Connection.I.HasConsent)
        {
            FacebookButton.SetActive(false);
        }

        if (LoginImage)
        {
            LoginImage.sprite = GooglePlayIcon;
            ShowGoogle(true);
        }

		if (RestorePurchasesButton != null)
		{
			RestorePurchasesButton.SetActive(false);
		}
	}

    public void ButtonClicked()
    {
        Application.OpenURL("market://details?id=com.ObsaVo.TopGearRoadTrip");
    }

    public void GooglePlay()
    {
        if (Connection.I.IsSigned())
        {
            // When signed in, sign-out happens only after the user confirms the dialog. Otherwise
            // sign-in is tried straight away.
            Delegator.I.TryGiveConfirm("CONFIRM_DEFAULT", "ID_CONFIRM_PLAYSERVICES_LOGOUT", Connection.I.TrySignOut, null);
        } else
        {
            Connection.I.TrySignIn(true);
        }
    }

    public void ShowGoogle(bool aValue)
    {
        if (PlayServices != null)
        {
            PlayServices.SetActive(aValue);
        }
    }

    public void iOSRestorePurchases()
    {
        IAPManager.I.RestorePurchases();
    }
}
