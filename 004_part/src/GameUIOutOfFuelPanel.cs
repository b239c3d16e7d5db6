/*
 * Drives an out-of-fuel popup with two ways to continue: paying coins to fill the tank, or
 * watching an ad. Init records the fuel a race needs, and FuelChanged hides the panel once the
 * player's fuel reaches that amount. Start caches the OutOfFuelShop component from the same
 * object. In the ad path, WatchAdForRace calls SetButtons(false) and requests an ad for AdGroupID.
 * The AdFinished callback then restores the buttons, reports the result to analytics and, when the
 * ad finished, grants the race and hides the panel.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public partial class GameUIOutOfFuelPanel : MonoBehaviour
{
    public GameObject ButtonAddFuelWithAds;
    public GameObject TitleCloseButton;
    public UnityEngine.UI.Text AdText;
    public string WatchAdString;
    public string PopupDialogSoundGroupName;
    public string BuyFuelWithCoinsSoundGroupName;
    public string NegativeSoundGroupName;
    public string AdGroupID;
    private OutOfFuelShop oofs;
    /// <summary>
    /// Set only by Init and read by FuelChanged; if Init is never called it stays 0, so any
    /// FuelChanged call hides the panel.
    /// </summary>
    private int lastFuelCost;
    public GameUIOutOfFuelPanel()
    {
        this.WatchAdString = "ID_WATCH_AD";
        this.PopupDialogSoundGroupName = "generic_popup";
        this.BuyFuelWithCoinsSoundGroupName = "ca_ching";
        this.NegativeSoundGroupName = "nope_sound";
        this.AdGroupID = "OUT_OF_FUEL";
    }
    public virtual void Init(int fuelCost)
    {
        this.lastFuelCost = fuelCost;
    }
    public virtual void Start()
    {
        this.oofs = ((OutOfFuelShop)(object)this.gameObject.GetComponent(typeof(OutOfFuelShop)));
    }
    public virtual void BuyFullFuelWithGears()
    {
        if (Delegator.I.GetCoins() >= DataMaster.I.TankFillCostInCoins)
        {
            // Passes the gap between max and current fuel, so with max 10 and fuel 3 it passes 7;
            // SetCoins below is likewise given a signed change, a negative cost.
            Delegator.I.SetFuel(((int)DataMaster.I.CurrentPlayer.MaxFuel) - DataMaster.I.CurrentPlayer.Fuel, true);
            Delegator.I.SetCoins(-DataMaster.I.TankFillCostInCoins, true);
            Delegator.I.PlayMasterAudioSoundGroup(this.BuyFuelWithCoinsSoundGroupName);
        }
        else
        {
            Delegator.I.PlayMasterAudioSoundGroup(this.NegativeSoundGroupName);
        }
    }
    public virtual IEnumerator countdown()
    {
        yield return new WaitForSeconds(1f);
    }
    public virtual void AdFinished(bool aFinished)
    {
        bool a = true;
        this.SetButtons(true);
        AnalyticsHandler.I.AdResult(aFinished, this.AdGroupID, 1f);
        // a is always true, so this branch runs only when the ad finished.
        if (aFinished == a)
        {
            DataMaster.I.AdForRaceWatched();
            this.gameObject.SetActive(false);
        }
    }
    public virtual void WatchAdForRace()
    {
        if (ShowAd.I.IsAdAvailableForGroup(this.AdGroupID))
        {
            this.SetButtons(false);
            ShowAd.I.TryShowAdForGroup(this.AdGroupID, new ShowAd.Action<bool>(this.AdFinished));
        }
        else
        {
            Delegator.I.PlayMasterAudioSoundGroup(this.NegativeSoundGroupName);
        }
    }
    public virtual void FuelChanged()
    {
        if(DataMaster.I.CurrentPlayer.Fuel >= this.lastFuelCost)
            this.gameObject.SetActive(false);
    }
    public virtual void Main()
    {
    }
}
