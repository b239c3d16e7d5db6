/*
 * Connects a UI button to an owned, consumable trick. Setup must run first: it binds the click
 * handler, shows the sprite and count, and subscribes to the trick's OnChanged event and to two
 * static broadcast events, which OnDestroy unsubscribes. A click while Game.I.gogo is true asks
 * the race scene to perform the trick and lowers the owned count by one. Count changes go through
 * ValueChanged, and the static Set methods reach every subscribed button at once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Button ) )]
public class CheapTrickButton : MonoBehaviour {

    public delegate void Action<T1>(T1 arg1);

    private Button b;
    private RaceScene race;
    public Image Img;
    public Text Amount;
    private string trickID;
    private PlayerData.OwnedTrick trickD;

    /// <summary>
    /// Holds the last global interactability request, so a count change cannot re-enable a button
    /// that was disabled globally.
    /// </summary>
    private bool isInteractable = true;

    public static event Action<bool> OnCheapTrickInteractabilityChanged;
    public static event Action<bool> OnCheapTrickVisibilityChanged;

    public static void SetCheapTrickVisibility(bool visible) {
        // The null check keeps a broadcast from throwing when no button has subscribed yet.
        if (OnCheapTrickVisibilityChanged != null)
            OnCheapTrickVisibilityChanged(visible);
    }

    public static void SetCheapTrickInteractability(bool interactive) {
        if (OnCheapTrickInteractabilityChanged != null)
            OnCheapTrickInteractabilityChanged(interactive);
    }

    public void Setup(TrickVisual vis, RaceScene rc, int amount) {
        this.b = this.gameObject.GetComponent<Button>();
        b.onClick.AddListener(OnClicked);
        trickID=vis.CheapTrickID;
        race=rc;
        if (Img && vis.IngameButton) Img.sprite=vis.IngameButton;
        if (Amount) Amount.text=amount.ToString();
        if (amount==0) b.interactable=false;
        trickD=DataMaster.I.GetOwnedTrickData(trickID);
        trickD.OnChanged+=ValueChanged;

        // Static events keep a reference to this instance, so OnDestroy has to remove these
        // handlers.
        OnCheapTrickInteractabilityChanged += setInteractable;
        OnCheapTrickVisibilityChanged += setVisible;
    }
    void OnDestroy() {
        if(trickD!=null)
            trickD.OnChanged-=ValueChanged;

        OnCheapTrickInteractabilityChanged -= setInteractable;
        OnCheapTrickVisibilityChanged -= setVisible;
    }

    private void OnClicked() {
        if (Game.I.gogo) {
            race.CheapTrick(trickID);
            DataMaster.I.ChangeTrickCount(trickID, -1);
        }
    }

    private void ValueChanged(int val) {
        if (Amount) Amount.text=val.ToString();
        // For example, if the buttons were disabled globally, a count rising to 3 updates the
        // label but leaves the button disabled.
        if (isInteractable) {
            if (val<=0)
                b.interactable=false;
            else
                b.interactable=true;
        }
    }

    private void setVisible(bool visible) {
        this.gameObject.SetActive(visible);
    }

    private void setInteractable(bool interactive) {
        // Before Setup, b is null, so only the flag is stored.
        if(b != null)
        {
            // When no tricks are left, the method returns early, so neither the button nor
            // isInteractable changes.
            if (b && trickD.Amount <= 0) 
                return;
            else
                b.interactable = interactive;    
        }
        isInteractable = interactive;
    }
}
