/*
 * Dunsfold-mode result screen: SetResults accepts only DunsfoldResultData, shows race time and
 * longest chain, zeroes reward texts, queues coin and gear amounts on UICounterHandler, then hands
 * over to the base setup. Rewarding pays base gears, then the chain reward as extra gears, then
 * coins.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using DarkTonic.MasterAudio;


public class ResultHandlerDunsfold:ResultHandler {
	//General info
	public string		TimeFormat	= "{0}:{1}.{2}";

	//UI references
	[Space(25)]
	[Header("Use the corresponding translation ids for different levels")]
	[Header("ResultHandlerDunsfold.cs")]
	[Header("UI Elements. Leave null if you dont want them to be set")]
	public Text			Time;
    public Text			LongestChainCount;
	public Text			LongestChainReward;
    public RectTransform ChainRect;

    private DunsfoldResultData drd;
    private TimeSpan span;
    
	public override IEnumerator Rewarding() {
        yield return BasicReward(GearRewardRect, GearsEarned, Delegator.I.UpdateCurrencyText, drd.GearsEarned, GearsBefore, Rewards.Gear);
		// The owned value stacks the base gears onto GearsBefore.
		yield return BasicReward(ChainRect, LongestChainReward, Delegator.I.UpdateCurrencyText, drd.LongestChainReward, GearsBefore + drd.GearsEarned, Rewards.Gear);
        yield return BasicReward(CoinRewardRect, CoinsEarned, Delegator.I.UpdateCoinText, drd.CoinsCollected, CoinsBefore, Rewards.Coin);
    }

	public override void SetResults(PostResultData d) {
        // drd is assigned only for matching data; a null drd is logged and rejected before base
        // SetResults.
        if (d is DunsfoldResultData)
            drd = d as DunsfoldResultData;
        if (drd == null) {
            Debug.LogError("Wrong data type.");
            return;
        }

        // Milliseconds / 10 shows hundredths: 83.456 s gives 1:23.45 with the default format.
        span = TimeSpan.FromSeconds(drd.Time);

        if (Time)
            Time.text = string.Format(TimeFormat, span.Minutes, span.Seconds.ToString("00"), (span.Milliseconds / 10).ToString("00"));
        if (LongestChainCount)
            LongestChainCount.text = drd.LongestChain.ToString();
        if (LongestChainReward)
            LongestChainReward.text = 0.ToString();
        if (GearsEarned)
            GearsEarned.text = 0.ToString();
        if (CoinsEarned)
            CoinsEarned.text = 0.ToString();

        // The chain reward is added to the gear counter after base gears, in the order Rewarding
        // pays them.
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Coin, (drd.CoinsCollected));
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, (drd.GearsEarned));
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, (drd.LongestChainReward));        
        base.SetResults(d);
    }
}
