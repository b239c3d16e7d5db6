using UnityEngine;

//  Description:
//  Rewards shown the spinner's way (particles from origin to the counters), used by the shop's offers.
//  Handed on to GeneralRewarder.
//

public class SpinnerRewards {
	//  Same members in the same order as GeneralRewarder.Reward
	public enum Rewards {
		None,
		Coin,
		Fuel,
		Gear,
		Heat,
		Piano,
		Potato,
	}

	[System.Serializable]
	public class SpinnerReward {
		public GameObject origin;
		public Rewards reward;
		public int number;
	}

	//  Each call gets its own copy, so the caller may reuse aReward for the next item
	public static bool TryGiveReward(SpinnerReward aReward) {
		if (aReward == null) return false;

		GeneralRewarder.GeneralReward tReward = new GeneralRewarder.GeneralReward();
		tReward.origin = aReward.origin;
		tReward.reward = (GeneralRewarder.Reward)aReward.reward;
		tReward.amount = aReward.number;
		return GeneralRewarder.TryGiveReward(tReward);
	}
}
