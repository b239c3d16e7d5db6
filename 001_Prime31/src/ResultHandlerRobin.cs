/*
 * Fills the Robin result screen. SetResults checks for RobinResultData, shows the height and
 * thrust count, zeroes the reward labels, and registers coins, gears and the thrust reward with
 * the UI counters before the base handler runs. Rewarding then plays three rewards one after
 * another from the stored data, so SetResults must come first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResultHandlerRobin : ResultHandler
{
    [Header("UI Elements. Leave null if you dont want them to be set")]

    public Text Height;
    public Text ThrustCount;
    public Text ThrustReward;
    public RectTransform ThrustRewardRect;

    [Header("ResultHandlerRobin.cs")]
    [Header("Use the corresponding translation ids for different levels")]
    [Space(25)]
    public string HeightID = "POST_RESULT_ROBIN_HEIGHT{0}";
    
    private RobinResultData rrd;



    public override IEnumerator Rewarding()
    {        
        // Each yield return finishes one reward before the next one starts.
        yield return BasicReward(GearRewardRect, GearsEarned, Delegator.I.UpdateCurrencyText,
        rrd.GearsEarned, GearsBefore, Rewards.Gear );

        yield return BasicReward(ThrustRewardRect, ThrustReward, Delegator.I.UpdateCurrencyText,
        rrd.ThrustReward, GearsBefore + rrd.GearsEarned, Rewards.Gear );

        yield return BasicReward(CoinRewardRect, CoinsEarned, Delegator.I.UpdateCoinText,
        rrd.CoinsCollected, CoinsBefore, Rewards.Coin ); 
    }

    public override void SetResults(PostResultData d)
    {
        if(GearsEarned) GearsEarned.text = 0.ToString();

        if(CoinsEarned) CoinsEarned.text = 0.ToString();

        // The wrong type logs and returns before base.SetResults runs, after the earned labels
        // have already been zeroed.
        if(!(d is RobinResultData))
        {
            Debug.LogError("Wrong.");
            return;
        }

        rrd = (RobinResultData)d;

        if(Height) Height.text = string.Format(Translation.I.GetTranslation (HeightID), rrd.DistanceTraveled);

        if(ThrustCount) ThrustCount.text = rrd.ThrustCount.ToString();
        
        if(ThrustReward) ThrustReward.text = 0.ToString();
        
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Coin, rrd.CoinsCollected );
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, rrd.GearsEarned );
        UICounterHandler.I.AddNewAmount(UICounterHandler.Counter.Gear, rrd.ThrustReward );

        base.SetResults(d);
    }
}
