/*
 * Installs Setup as Delegator's OnBuyMechanicPopup handler and starts hidden. Setup only plays the
 * open sound, shows the popup and moves it to the front.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyMechanicPopup : PopupBaseUI
{
    private void Start()
    {
        Delegator.I.OnBuyMechanicPopup = Setup;
        gameObject.SetActive(false);
    }

    private void Setup()
    {
        PopupSound();

        // enable
        gameObject.SetActive(true);

        // set the current one as last
        base.transform.SetAsLastSibling();
    }
}
