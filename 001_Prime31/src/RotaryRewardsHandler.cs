using UnityEngine;

//  Description:
//  The pick-up rewards of the rotaries. An emptied rotary gets a crate; what it holds is drawn once from
//  weightedRewards by weight and the player's stars (StarInterval), kept in PlayerData.rotaryRewards until
//  collected, and given through GeneralRewarder when the crate is tapped (PickUpReward).
//

public class RotaryRewards : MonoBehaviour {
	public static RotaryRewards I; //  Singleton
	public static int SpawnedBoxCounter = 0; //  Crates on the map; PickUpReward counts itself

	public GameObject pickUpRewardPrefab; //  A holder with the PickUpReward on a child; the holder goes when collected
	public GeneralRewarder.GeneralReward[] rewards; //  What a crate can hold; StarInterval.rewardId indexes this
	public WeightedReward[] weightedRewards;

	private void Awake() {
		if (I == null) I = this;
	}

	//  Places the crate of a rewarded rotary, drawing its content if it has none yet
	public bool TryPlacePickUpReward(TrafficRotary argRotary) {
		RotaryValues tValues;
		if (argRotary == null || pickUpRewardPrefab == null) return false;
		if (RotaryHandler.I.TryGetRotaryValues(argRotary.rotaryId, out tValues) == false || tValues.rewarded == false) return false;
		if (argRotary.GetComponentInChildren<PickUpReward>() != null) return false;

		PlayerData.RewardData tSaved = DataMaster.I.CurrentPlayer.rotaryRewards.Find(o => o.index == argRotary.rotaryId);
		if (tSaved == null) {
			int tRewardId = DrawRewardId(DataMaster.I.CurrentPlayer.Trophies);
			if (tRewardId < 0) return false;
			tSaved = new PlayerData.RewardData { index = argRotary.rotaryId, value = tRewardId };
			DataMaster.I.CurrentPlayer.rotaryRewards.Add(tSaved);
		}

		GameObject tCrate = Instantiate(pickUpRewardPrefab, argRotary.transform, false);
		tCrate.SetActive(true);
		PickUpReward tPickUp = tCrate.GetComponentInChildren<PickUpReward>();
		tPickUp.rotaryId = argRotary.rotaryId;
		tPickUp.rewardId = tSaved.value;
		return true;
	}

	//  Gives the crate's content once; refused when it no longer waits or does not validate
	public bool TryGivePickUpReward(PickUpReward argPickUp) {
		PlayerData.RewardData tSaved = DataMaster.I.CurrentPlayer.rotaryRewards.Find(o => o.index == argPickUp.rotaryId);
		if (tSaved == null || tSaved.value != argPickUp.rewardId || rewards == null || tSaved.value >= rewards.Length) return false;

		GeneralRewarder.GeneralReward tReward = new GeneralRewarder.GeneralReward {
			reward = rewards[tSaved.value].reward,
			amount = rewards[tSaved.value].amount,
			origin = argPickUp.gameObject
		};
		if (GeneralRewarder.Validate(tReward) == false || GeneralRewarder.TryGiveReward(tReward) == false) return false;

		DataMaster.I.CurrentPlayer.rotaryRewards.Remove(tSaved);
		return true;
	}

	//  Draws a weighted entry and returns its reward for the stars; -1 when there is none
	public int DrawRewardId(int argStars) {
		int tIndex = WeightedRewardBase.PickIndex(weightedRewards);
		return tIndex < 0 ? -1 : GetRewardId(weightedRewards[tIndex], argStars);
	}

	//  rewardId of the interval with the highest minStars that argStars reaches; -1 when none is reached.
	//  The single starInterval counts only when starIntervals is empty.
	public static int GetRewardId(WeightedReward argReward, int argStars) {
		StarInterval[] tIntervals = (argReward.starIntervals != null && argReward.starIntervals.Length > 0) ? argReward.starIntervals : new StarInterval[] { argReward.starInterval };
		int tRewardId = -1;
		int tBest = int.MinValue;
		foreach (StarInterval dInterval in tIntervals) {
			if (dInterval != null && dInterval.minStars <= argStars && dInterval.minStars >= tBest) {
				tBest = dInterval.minStars;
				tRewardId = dInterval.rewardId;
			}
		}
		return tRewardId;
	}
}
