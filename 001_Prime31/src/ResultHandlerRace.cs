/*
 * Race-mode result screen. SetResults fills placement and trick fields, toggles top-gear images
 * and queues coin and gear amounts on UICounterHandler. It then runs the base setup and afterwards
 * adjusts the failure, placement and objective panels from the outcome. Rewarding pays base gears,
 * then the trick reward, then either coins or, when top gear was not reached, the shift-up bonus
 * as gears in the coin slot. RaceResultData carries the extra race statistics.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResultHandlerRace : ResultHandler {
    //UI-related references
    [Header("UI Elements. Leave null if you dont want them to be set")]
    public Text Placement;
    public Text TrickDistance;
    public Text CheapTrickBonus;
	/// <summary>
	/// Shown when top gear was reached; DidntReachTopGearModeImages are shown when it was not.
	/// </summary>
	public GameObject[] ReachedTopGearModeImages;
	public GameObject[] DidntReachTopGearModeImages;
	public Text ReachedGearText;
    public Text RaceFailedText;
    public GameObject  Reached3rdNo;
    public GameObject Reached3rdYes;

    //General info
    [Header("Race")]
    [Header("Use the corresponding translation ids for different levels")]
    [Space(25)]
    public string PlacementID = "POST_RESULT_RACE_PLACEMENT{0}";

    /// <summary>
    /// Set only when SetResults receives RaceResultData.
    /// </summary>
    private RaceResultData rrd;
    public RectTransform TrickTransform;

    public override IEnumerator Rewarding() {
        yield return BasicReward(GearRewardRect, GearsEarned, Delegator.I.UpdateCurrencyText, rrd.GearsEarned, GearsBefore, Rewards.Gear);
        yield return BasicReward(TrickTransform, CheapTrickBonus, Delegator.I.UpdateCurrencyText, rrd.TrickReward, GearsBefore+rrd.GearsEarned, Rewards.Gear);
        // Without top gear, the coin rect and CoinsEarned text are reused to count the shift-up
        // bonus as gears. Its owned total includes the two earlier gear rewards.
        if (rrd.ReachedTG)
            yield return BasicReward(CoinRewardRect, CoinsEarned, Delegator.I.UpdateCoinText, rrd.CoinsCollected, CoinsBefore, Rewards.Coin);
        else
            yield return BasicReward(CoinRewardRect, CoinsEarned, Delegator.I.UpdateCurrencyText, rrd.ShiftupBonus, GearsBefore + rrd.GearsEarned+rrd.TrickReward, Rewards.Gear);
    }

    public override void SetResults(PostResultData d) {
        // Placement and the zeroed totals are written before the type check, so they appear even
        // for plain PostResultData, which then returns before base SetResults.
        if (Placement)
            Placement.text = String.Format(Translation.I.GetTranslation(PlacementID), d.Position);
        if (GearsEarned)
            GearsEarned.text = 0.ToString();
        if (CoinsEarned)
            CoinsEarned.text = 0.ToString();
		if (!(d is RaceResultData))
			return;

        rrd = d as RaceResultData;

        if (TrickDistance)
            TrickDistance.text = rrd.TrickDistance.ToString();
        if (CheapTrickBonus)
            CheapTrickBonus.text = 0.ToString();

		if (ReachedTopGearModeImages != null) {
			for (int i = 0; i < ReachedTopGearModeImages.Length; i++) {
				ReachedTopGearModeImages[i].SetActive(rrd.ReachedTG);
			}
		}

		if (DidntReachTopGearModeImages != null) {
			for (int i = 0; i < DidntReachTopGearModeImages.Length; i++) {
				DidntReachTopGearModeImages[i].SetActive(!rrd.ReachedTG);
			}
		}

		if (ReachedGearText != null) {
			// Concatenating with an empty string turns the gear number into text.
			ReachedGearText.text = string.Empty + rrd.ReachedGear;
		}

        #region Update CounterHandler

        // Queued before base SetResults, which starts the reward coroutine.
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Coin, (rrd.CoinsCollected));
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, (rrd.GearsEarned));
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, (rrd.TrickReward));
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, (rrd.ShiftupBonus));
        #endregion

        base.SetResults(d);

        // Runs after base SetResults, so it replaces the base failure toggle: the failure panel
        // follows the restart button's visibility.
        BasicObjectiveFailure.SetActive( RestartButton.activeSelf);
        // Copies ResultText only after base SetResults has written it.
        if (RaceFailedText != null)
            RaceFailedText.text = ResultText.text;



        // Positions below 4 count as reaching the top three. The ObjectiveResultScreen on this
        // object then shows stars when additional objectives are completed, and the objective list
        // otherwise.
        if (d.Position < 4)
        {
            Reached3rdNo.SetActive(false);
            Reached3rdYes.SetActive(true);

            //Hack to get 3rd place to check out too
            if (AdditionalObjectives.IsCompleted)
            {
                gameObject.GetComponent<ObjectiveResultScreen>().StarsRoot.SetActive(true);
                gameObject.GetComponent<ObjectiveResultScreen>().ObjectiveRoot.SetActive(false);
            }
            else
            {
                gameObject.GetComponent<ObjectiveResultScreen>().StarsRoot.SetActive(false);
                gameObject.GetComponent<ObjectiveResultScreen>().ObjectiveRoot.SetActive(true);
            }

        }
        else
        {
            // Outside the top three, the objective list is shown regardless of objectives.
            Reached3rdNo.SetActive(true);
            Reached3rdYes.SetActive(false);
            gameObject.GetComponent<ObjectiveResultScreen>().StarsRoot.SetActive(false);
            gameObject.GetComponent<ObjectiveResultScreen>().ObjectiveRoot.SetActive(true);
        }
    }

	public class RaceResultData:PostResultData {
		public int		TrickDistance;
		public int		TrickReward;
		public bool		ReachedTG;
        public int ShiftupBonus;
        public int ReachedGear;

		/// <summary>
		/// Does not chain to the base constructor; every argument has a default, so new
		/// RaceResultData() gives zeros and false.
		/// </summary>
		public RaceResultData(int medal = 0, int coins = 0, int gears = 0, int position=0, bool complete=false, int trickDist = 0, bool reachedTG = false, int trickReward = 0, int shiftupBonus = 0, int reachedGear = 0) {
			MedalEarner		= medal;
			CoinsCollected	= coins;
			GearsEarned		= gears;
            Position        = position;
			TrickDistance	= trickDist;
			ReachedTG		= reachedTG;
			TrickReward		= trickReward;
			RaceComplete	= complete;
            ShiftupBonus    = shiftupBonus;
            ReachedGear     = reachedGear;
		}
	}
}
