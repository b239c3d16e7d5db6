using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;
using System;

//
// Rewards the player and hands over references to reward prefabs
//
public class PlayerRewarder : MonoBehaviour 
{
	private static PlayerRewarder _instance;

	// Array of prefabs that are shown when showing rewards in chalenge results
	[Header("Challenge result reward prefabs")]	
	public List<RewardPrefabType> RewardUIChallengeResultObjects;

	// Array of prefabs that are shown when showing rewards ongoing challenge
	[Header("Challenge element reward prefabs")]	
	public List<RewardPrefabType> RewardUIChallengeElementObjects;

	// Array of prefabs accompanying the rivallist elements
	[Header("Rivallist reward prefabs")]	
	[FormerlySerializedAs("RewardUIElements")]
	public List<RewardPrefabType> RewardUIRivallistObjects;

	private Challenge.Reward currentReward;

	/// <summary>
	/// Gets the <see cref="PlayerRewarder"/> instance.
	/// </summary>
	/// <value>The I.</value>
	public static PlayerRewarder I
	{
		get { return _instance; }
	}
	
	public Challenge.Reward CurrentReward
	{
		get {return this.currentReward; }
	}

	private void Awake() {
		// A later Awake replaces the earlier instance, so only one rewarder should exist in a
		// scene.
		_instance = this;
		if (null == this.RewardUIRivallistObjects) {
			Debug.LogError("Reward elements were null.");
		}
	}

	// Rewards te player with specified reward
	public void RewardPlayer( Challenge.Reward reward ) 
	{
		// Kept so CurrentReward reports the last reward granted, even if some of its entries fail.
		this.currentReward = reward;
		
		foreach (Challenge.RewardData data in reward.Types) {
			
			// UI update is always false here, and TryReward does not read that flag, so counters
			// change only through UICounterHandler.
			TryReward( data, false );
		}
	}


	// Show the current state of the player currency / elements
	public void UpdateGameUIInformationPanelAmount( int amount, RewardType type )
	{
		switch( type )
		{
		case RewardType.FUEL: 	
			Delegator.I.UpdateFuelText(amount); 
			break;
			
		case RewardType.COIN: 	
			Delegator.I.UpdateCoinText(amount);	
			break;
			
		case RewardType.GEAR: 		
			Delegator.I.UpdateCurrencyText(amount); 
			break;
		default:
			break;
		}
	}

	// Get amount by specified reward type
	public int GetRewardAmount( RewardType type )
	{
		switch( type )
		{
		case RewardType.COIN:	return DataMaster.I.CurrentPlayer.Coins;
		case RewardType.GEAR: 	return DataMaster.I.CurrentPlayer.Gears;
		case RewardType.FUEL: 	return DataMaster.I.CurrentPlayer.Fuel;
		// Trick reward types and unknown types report zero, since only the three currencies have a
		// player total here.
		default: return 0;
		}
	}

	// Gets the target location for particles
	public Transform GetParticleTargetForReward( Challenge.RewardData rd )
	{
		switch( rd.Type )
		{
		case RewardType.COIN: 		return GameUIInformationDisplay.I.coinTarget.transform;
		case RewardType.GEAR: 		return GameUIInformationDisplay.I.gearTarget.transform;
		case RewardType.FUEL: 		return GameUIInformationDisplay.I.fuelTarget.transform;
		// Callers must handle null for any type without an on-screen counter.
		default: return null;
		}
	}
		
	/// <summary>
	/// Tries the reward player.
	/// </summary>
	/// <returns><c>true</c>, if reward player was tryed, <c>false</c> otherwise.</returns>
	/// <param name="rd">Rd.</param>
	public bool TryReward( Challenge.RewardData rd, bool updateUI )
	{
		switch( rd.Type )
		{
		case RewardType.COIN: 
			UICounterHandler.I.AddNewAmount( UICounterHandler.Counter.Coin, rd.Amount );
			return true;
		
		case RewardType.GEAR: 
			UICounterHandler.I.AddNewAmount( UICounterHandler.Counter.Gear, rd.Amount );
			return true;
		
		case RewardType.FUEL: 
			UICounterHandler.I.AddNewAmount( UICounterHandler.Counter.Fuel, rd.Amount );
			return true;

		// A trick the player does not own is skipped silently, yet the method still returns true.
		case RewardType.POTATO:
			var potatoTrick = DataMaster.I.CurrentPlayer.OwnedTricks.Find( o => o.ObjectID == "TRICK_POTATO" );

			if( potatoTrick )
			{
				potatoTrick.Amount += rd.Amount;
			}
			return true;

		case RewardType.HEATING:
			var heaterTrick = DataMaster.I.CurrentPlayer.OwnedTricks.Find( o => o.ObjectID == "TRICK_HEATING" );
			
			if( heaterTrick )
			{
				heaterTrick.Amount += rd.Amount;
			}
			return true;
			
		case RewardType.PIANO:
			var pianoTrick = DataMaster.I.CurrentPlayer.OwnedTricks.Find( o => o.ObjectID == "TRICK_PIANO" );
			
			if( pianoTrick )
			{
				pianoTrick.Amount += rd.Amount;
			}
			return true;
			
		// Only unlisted types return false; a reward with several such entries logs one error per
		// entry.
		default: 
			Debug.LogError( "Failed to give reward of type= " + rd.Type );
			return false;
		}
	}
}
