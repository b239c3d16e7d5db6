using System;
using UnityEngine;

[Serializable]
public class StarInterval {
    public int minStars;
    public int rewardId;

}

[Serializable]
public class WeightedReward : WeightedRewardBase {

    /// <summary>
    /// Hidden in the Inspector yet still serialized with the asset.
    /// </summary>
    [HideInInspector]
    public StarInterval starInterval; //use starIntervals from now on in order to support more rewards
    public StarInterval[] starIntervals;
}
