using System;
using UnityEngine;

/// <summary>
/// Rocket scene: the picks fire the thrusters (Scenehandler), and the rocket climbs until the
/// mission time runs out. The first pick launches the run; the score is the highest point
/// reached, and the medals are the MedalHeights passed.
/// </summary>
public class RobinScene : SceneTimedBase
{
	[Header("Robin Level data")]
	public bool LoadLevelData = true;
	public RobinLevelData Data;

	[Header("The rocket whose height counts; found by its RocketStuff when empty.")]
	public Transform Rocket;

	private float maxHeight;
	private int thrustCount;
	private int coinsCollected;
	private int nextMedal;
	private bool over;

	public int[] GetRobinMedalHeights()
	{
		return Data != null ? Data.MedalHeights : null;
	}

	public override void AfterAwake()
	{
		if (Game.I.GameMode == GAMEMODE.CHALLENGE)
		{
			InitChallenge(DataMaster.I.SelectedChallenge);
		}
		else if (LoadLevelData && LevelData is RobinLevelData)
		{
			Data = (RobinLevelData)LevelData;
		}

		// SceneTimedBase reads the mission time from LevelData.
		if (Data != null)
			LevelData = Data;
		else
			Debug.LogError("No Robin level data.");

		if (!Rocket)
		{
			RocketStuff rocket = FindObjectOfType<RocketStuff>();
			if (rocket)
				Rocket = rocket.transform;
		}

		// The rocket's mass and drag are the level's, with its defaults filled in, as TrackTor does.
		Game.I.lvl.check();
	}

	public override void InitChallenge(Challenge challenge)
	{
		Challenge.Robin chal = challenge as Challenge.Robin;
		if (chal && chal.RobinLevelData != null)
			Data = chal.RobinLevelData;
	}

	public override void AfterStart()
	{
		if (Rocket)
			SetStartDistance(Rocket.position.y);
	}

	public override void AfterLevelLaunched()
	{
	}

	public override void AfterOnDestroy()
	{
	}

	public override BaseLevelData GetData()
	{
		return Data;
	}

	/// <summary>
	/// The player launches the rocket with the first pick; every pick is one thrust.
	/// </summary>
	public override void CubesPicked(int CubeTypeIndex, int SelectedCount)
	{
		if (over)
			return;

		if (!Game.I.gogo)
			Game.I.SetGo(true);

		thrustCount++;
		coinsCollected += Delegator.I.picked.coin;
	}

	void Update()
	{
		if (over || !Game.I.gogo || Game.I.state != GameStates.GameLevel)
			return;

		if (Rocket)
		{
			maxHeight = Mathf.Max(maxHeight, Rocket.position.y);
			DistanceMessageIndicator(Rocket.position.y);
		}

		// At most one medal a frame, like the boat.
		if (Data != null && nextMedal < Data.MedalHeights.Length && maxHeight >= Data.MedalHeights[nextMedal])
		{
			MessageSystem.I.ShowMedal(nextMedal);
			nextMedal++;
		}

		if (Data != null && GetMissionTime() >= Data.MissionTime)
		{
			ShowTimedOutMessage();
			GameOver(-1);
		}
	}

	/// <summary>
	/// A negative argument means the medals passed count as stars.
	/// </summary>
	public override void GameOver(int starsGained = -1)
	{
		if (over)
			return;
		over = true;

		int stars = starsGained < 0 ? nextMedal : starsGained;
		int height = Mathf.FloorToInt(maxHeight);

		if (Game.I.GameMode == GAMEMODE.CAMPAIGN)
		{
			Delegator.I.TrySetProgress(Game.I.loadState, stars, height);
		}

		levelResult = new ResultHandler.RobinResultData(
			stars,
			coinsCollected,
			DataMaster.I.Difficulties.GetReward(stars - 1),
			4 - stars,
			0 < stars,
			height,
			thrustCount,
			Mathf.FloorToInt(CubesCounted * RewardPerPickedCube));

		if (stars >= 3)
			ShareMessages.ShareSpecialStage(DataMaster.I.CurrentLevelType, stars, maxHeight);

		base.GameOver(stars);
	}

	public override int GetStars()
	{
		return nextMedal;
	}

	public override void ChallengeCheat(int pos)
	{
		maxHeight = 200;
	}

	public override ChallengeResultData ChallengeOverRetrieveResult()
	{
		return new ChallengeResultData(maxHeight);
	}
}

/// <summary>
/// A Robin level: the mission time and the medal heights, in metres.
/// </summary>
[Serializable]
public class RobinLevelData : TimedLevelData
{
}
