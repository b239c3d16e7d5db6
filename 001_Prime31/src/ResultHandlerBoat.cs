/*
 * Boat-mode result screen: SetResults accepts only BoatResultData, fills distance and bail fields,
 * zeroes the reward texts, queues coin and gear amounts on UICounterHandler, then runs the base
 * setup. Rewarding pays base gears, then the bail reward as further gears, then coins.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using DarkTonic.MasterAudio;


public class ResultHandlerBoat:ResultHandler {
	[Header("UI Elements. Leave null if you dont want them to be set")]
	public Text						Distance;
	public Text						BailCount;
	public Text						BailingReward;
    public RectTransform BailingRewardRect;

    private BoatResultData brd;

	[Header("ResultHandlerBoat.cs")]
	[Header("Use the corresponding translation ids for different levels")]
	[Space(25)]
	public string					DistanceID		= "POST_RESULT_BOAT_DISTANCE{0}";


    public override IEnumerator Rewarding() {
        yield return BasicReward(GearRewardRect, GearsEarned, Delegator.I.UpdateCurrencyText, brd.GearsEarned, GearsBefore, Rewards.Gear);
            // The owned amount includes the gears already paid in the previous step.
            yield return BasicReward(BailingRewardRect, BailingReward, Delegator.I.UpdateCurrencyText, brd.BailReward, GearsBefore + brd.GearsEarned, Rewards.Gear);
		yield return BasicReward(CoinRewardRect, CoinsEarned, Delegator.I.UpdateCoinText, brd.CoinsCollected, CoinsBefore, Rewards.Coin);
    }

	public override void SetResults(PostResultData d) {
        // Non-boat data is logged and rejected before base SetResults, so no medals, sounds or
        // rewards start.
        if (!(d is BoatResultData)) {
            Debug.LogError("Wrong data :|");
            return;
        }
        brd = d as BoatResultData;

        if (Distance)
            Distance.text = String.Format(Translation.I.GetTranslation(DistanceID), brd.DistanceTraveled);
        if (GearsEarned)
            GearsEarned.text = 0.ToString();
        if (CoinsEarned)
            CoinsEarned.text = 0.ToString();
        if (BailingReward)
            BailingReward.text = 0.ToString();
        if (BailCount)
            BailCount.text = brd.BailingsDone.ToString();

        // The gear counter gets two additions, base gears and then the bail reward, matching the
        // order Rewarding pays them.
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Coin, (brd.CoinsCollected));
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, (brd.GearsEarned));
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, (brd.BailReward));
        base.SetResults(d);
    }
}
