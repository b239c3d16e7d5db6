/*
 * Fills the TrackTor result screen. SetResults formats the finish time and longest chain, zeroes
 * the reward labels, and registers coins, gears and the chain reward with the UI counters before
 * the base handler runs. Rewarding then plays the gear, chain and coin rewards in that order from
 * the stored data.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ResultHandlerTrackTor : ResultHandler
{
    [Header("ResultHandlerTrackTor.cs")]
    [Header("UI Elements. Leave null if you dont want them to be set")]
    [Header("Use the corresponding translation ids for different levels")]
    [Space(25)]
    public Text Time;
    public Text LongestChainCount;
    public Text LongestChainReward;
    public RectTransform ChainRect;
    
    private TrackTorResultData trd;
    private TimeSpan span;

    public string TimeFormat ="{0}:{1}.{2}";



    public override IEnumerator Rewarding()
    {        
        yield return BasicReward(GearRewardRect, GearsEarned, Delegator.I.UpdateCurrencyText,
        trd.GearsEarned, GearsBefore, Rewards.Gear );

        yield return BasicReward(ChainRect, LongestChainReward, Delegator.I.UpdateCurrencyText,
        trd.LongestChainReward, GearsBefore + trd.GearsEarned, Rewards.Gear );

        yield return BasicReward(CoinRewardRect, CoinsEarned, Delegator.I.UpdateCoinText,
        trd.CoinsCollected, CoinsBefore, Rewards.Coin ); 
    }

    public override void SetResults(PostResultData d)
    {
        // trd is only replaced for TrackTor data; otherwise it keeps its earlier value, which is
        // null on a first call.
        if(d is TrackTorResultData) trd = (TrackTorResultData)d;

        if(trd == null)
        {
            Debug.LogError("Wrong data type.");
            return;
        }

        span = TimeSpan.FromSeconds(trd.Time);

        // 75.25 s gives "1:15.25": minutes, two-digit seconds, and hundredths taken from
        // milliseconds / 10; span.Minutes leaves out whole hours.
        if(Time) Time.text = string.Format(TimeFormat, span.Minutes, span.Seconds.ToString("00"), (span.Milliseconds / 10).ToString("00"));

        if(LongestChainCount) LongestChainCount.text = trd.LongestChain.ToString();
        
        if(LongestChainReward) LongestChainReward.text = 0.ToString();
        
        if(GearsEarned) GearsEarned.text = 0.ToString();

        if(CoinsEarned) CoinsEarned.text = 0.ToString();
        
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Coin, trd.CoinsCollected );
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, trd.GearsEarned );
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, trd.LongestChainReward );

        base.SetResults(d);
    }
}
