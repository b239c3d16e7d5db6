/*
 * Shows a yes/no dialog chosen by MyID. Popup is added to OnConfirmPopup and ignores requests
 * carrying other IDs. It stores the confirm and cancel callbacks and shows the text. A request
 * that arrives while the dialog is open goes into a single queue slot, where a newer one
 * overwrites an older one. After Yes or No closes the dialog, checkQueue waits 0.15 s and replays
 * the queued request. Update keeps the dialog no lower than second-to-last among its siblings.
 */
using System;
using System.Collections;
using UnityEngine;

public class ConfirmPopupUI : PopupBaseUI
{
    public string MyID = string.Empty;
    public OurUIText ourUIText;
    Delegator.Action confirmAction;
    Delegator.Action cancelAction;

    private void Start()
    {
        Delegator.I.OnConfirmPopup += Popup;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Make sure that you are always the last but one! son!
        int maxIndex = transform.parent.childCount;
        // For example, with 5 children, an index below 3 is moved to 3. Index 4, the last
        // position, is left alone.
        if (transform.GetSiblingIndex() < maxIndex - 2)
        {
            transform.SetSiblingIndex(maxIndex - 2);
        }
    }

    public void Popup(string id, string text, Delegator.Action confirm, Delegator.Action cancel = null)
    {
        if (id == MyID)
        {
            // An already visible dialog keeps its current callbacks and queues the new request.
            if (gameObject.activeSelf)
            {
                addQueue(id, text, confirm, cancel);
                return;
            }
            confirmAction = confirm;
            cancelAction = cancel;
            // enable
            gameObject.SetActive(true);
            // set the current one as last
            base.transform.SetAsLastSibling();
            ourUIText.SetText(text, string.Empty);
            PopupSound();
        }
    }

    // Pressed when clicked
    public void Yes()
    {
        // The canClose check inherited from PopupBaseUI ignores presses made within 0.1 s of the
        // dialog opening.
        if (!canClose())
        {
            return;
        }
        if (confirmAction != null)
        {
            // activate function
            confirmAction();
        }
        // The dialog is deactivated only after the callback has run. A callback that calls Popup
        // for this ID therefore finds the dialog still active, and its request is queued.
        gameObject.SetActive(false);
        checkQueue();
    }

    // Pressed when clicked
    public void No()
    {
        if (!canClose())
        {
            return;
        }
        if (cancelAction != null)
        {
            // activate function
            cancelAction();
        }
        gameObject.SetActive(false);
        checkQueue();
    }

    #region Queue mods
    bool hasQueue = false;
    string qi;
    string qt;
    Delegator.Action qy;
    Delegator.Action qn;

    void checkQueue()
    {
        if (hasQueue)
        {
            // The coroutine is started on DataMaster because this GameObject has just been
            // deactivated, and Unity cannot start coroutines on inactive objects.
            DataMaster.I.StartCoroutine(waitRepop());
        }
    }

    IEnumerator waitRepop()
    {
        yield return new WaitForSeconds(0.15f);
        // The flag is cleared before the replay, so a request that arrives during the replay can
        // queue itself again.
        hasQueue = false;
        Popup(qi, qt, qy, qn);
    }

    void addQueue(string id, string text, Delegator.Action confirm, Delegator.Action cancel = null)
    {
        hasQueue = true;
        qi = id;
        qt = text;
        qy = confirm;
        qn = cancel;
    }
    #endregion
}
