/*
 * Shows a one-button message popup chosen by MyID and subscribed to OnMenuPopup. It stores one
 * callback to run on close, shows the text with an optional parameter, and keeps itself no lower
 * than second-to-last among its siblings. A new request while the popup is open overwrites the
 * callback and text instead of queuing.
 */
using System;
using UnityEngine;

public class GenericPopupUI : PopupBaseUI
{
    public string MyID = string.Empty;
    public OurUIText ourUIText;
    Delegator.Action returnFuction;

    private void Start()
    {
        Delegator.I.OnMenuPopup += Popup;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Make sure that you are always the last but one! son!
        int maxIndex = transform.parent.childCount;
        if (transform.GetSiblingIndex() < maxIndex - 2)
        {
            transform.SetSiblingIndex(maxIndex - 2);
        }
    }

    // Pressed when clicked
    public void Popup(string id, string text, Delegator.Action a, string para = "")
    {
        if (id == MyID)
        {
            returnFuction = a;
            // enable
            gameObject.SetActive(true);
            // set the current one as last
            base.transform.SetAsLastSibling();

            if (ourUIText != null)
                ourUIText.SetText(text, para);
            PopupSound();
        }
    }

    // Pressed when clicked
    public void TryClosePopup()
    {
        // The callback runs before ClosePopup. ClosePopup's 0.1 s guard can still leave the popup
        // open after the callback has fired.
        if (returnFuction != null)
        {
            // activate function
            returnFuction();
        }
        ClosePopup();
    }

    public void OpenShop(int tab)
    {
        // The tab index is passed straight to Delegator, and the popup then closes under the same
        // 0.1 s guard.
        Delegator.I.OpenShop(tab);
        ClosePopup();
    }

    public void OpenUrl(string uri)
    {
        Application.OpenURL(uri);
    }
}
