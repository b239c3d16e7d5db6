/*
 * Runs the Dunsfold race scene. It picks level data by game mode and sets up the level spawner,
 * finish line, player car and linear ghosts. After a ready-set-go delay it raises StartEvent and
 * tracks elapsed time and distance each frame. Once started, cube picks become Accelerate and
 * Steer events; before that, they count as a foul start. When the spawner reaches its end,
 * OnGameOver grades stars against the ghosts' drive times, builds the results and ends the game.
 */
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class DunsfoldScene : SceneBase, IVelocity, IDistance, ITimer, IGameOverTrigger, IFoulStart
{
	private float distanceTraveled;
	private float raceDistance;

	/// <summary>
	/// These nested delegate types shadow the System ones inside this class, and Steer, Accelerate
	/// and StartEvent are declared with them.
	/// </summary>
	public delegate void Action();

	public delegate void Action<T>(T arg);

	public delegate T Func<T>();

	public GameObject ReadySetGoPrefab;
	GameObject readySetGoClone;
	bool started = false;

    public List<GhostCar> GhostCars { get; set; }

    [Header("Finish line object.")]
	public GameObject FinishLineObject;

	[Header("Sounds")]
	[SoundGroup]
	public string FoulStartSound = string.Empty;

	[SoundGroup]
	public string EngineStartSound = string.Empty;

	[Header("Car ref")]
	public DunsCar PlayerCar;

	[Header("If not player start point, it will use this as start pivot..")]
	public Vector3 RaceDirection = Vector3.forward;

	[Header("Start text")]
	public float ReadySetGoTime = 3f;

	[Header("Adding additional rotation to finish line object.")]
	public Vector3 FinishLineLookDirection = -Vector3.forward;

	[Header("Temp stuff")]
	public DunsfoldLevelData Data;

	[Header("0 = gold, 1 = silver, 2 = bronze")]
	public List<LinearGhost> LinearGhosts = new List<LinearGhost>();

	[HideInInspector]
	public List<GMDunsfold> ModeObjects = new List<GMDunsfold>();

    [Header("Ghosting")]
	public GhostCar GhostPrefab;

    /// <summary>
    /// These events are static, so their handlers belong to the type rather than to one scene
    /// instance.
    /// </summary>
    public static event Action<float> Steer;
	public static event Action<float> Accelerate;
	public static event Action StartEvent;

    private float duration;

	/// <summary>
	/// Holds the largest SelectedCount seen for type 0 picks during the race; OnGameOver multiplies
	/// it into the score reward.
	/// </summary>
	int longestChain = 0;
	int coinsPicked = 0;
	int starsGained = 0;
	public event Delegator.Action onFoulEvent;
	public void RegisterFoulEvent(Delegator.Action value) { onFoulEvent += value; }
	public void UnRegisterFoulEvent(Delegator.Action value) { onFoulEvent -= value; }

	/// <summary>
	/// Returns the base LevelData when it is Dunsfold data, and the Data field otherwise.
	/// </summary>
	public override BaseLevelData GetLevelData()
	{
		if (LevelData is DunsfoldLevelData)
			return LevelData;
		return Data;
	}

	public override void AfterAwake()
	{
		if (Game.I.GameMode == GAMEMODE.DAILIES)
		{
			if (LevelData is DunsfoldLevelData)
			{
				Data = (DunsfoldLevelData)LevelData;
				if (Data.LinearGhosts != null)
					Data.LinearGhosts.Sort();
			}
		}
		else if (Game.I.GameMode == GAMEMODE.CHALLENGE)
		{
			ChalDunsBurnout tbc = DataMaster.I.SelectedChallenge as ChalDunsBurnout;
			if (tbc && tbc.BurnoutLevelData != null)
			{
				Data = tbc.BurnoutLevelData;
				Debug.Log("CHALLENGE LEVEL DATA LOADED. DURRR");
			}
		}
		if (ReadySetGoPrefab)
		{
			readySetGoClone = Instantiate(ReadySetGoPrefab, transform, false);
		}
		DunsCar playerCar = FindObjectOfType<DunsCar>();
		if (!playerCar)
		{
			Debug.LogError("No car found.");
		}

		LevelSpawner.Target = playerCar.transform;

		Debug.Log("Game mode @ " + Game.I.GameMode.ToString());
	}

	public override void AfterOnDestroy()
	{
	}

	protected override void SetupLevelSpawner()
	{
		// When Data is set, the spawner's length is the level's race distance.
		if (Data != null)
		{
			if (!LevelSpawner.I)
				return;
			LevelSpawner.I.Setup(Data.Distance);
		}
		else
			base.SetupLevelSpawner();
	}

	public override void AfterStart()
	{
		LevelSpawner.I.OnReachedEnd += OnGameOver;
		if (FinishLineObject)
		{
			SpawnFinishLine(Data.Distance);
		}
		PlayerCar.Setup(Data.CarID, Data.CarPerfromance);

		if (Game.I.GameMode == GAMEMODE.DAILIES)
		{
			if (Data != null && Data.LinearGhosts != null)
			{
				// Level ghosts are paired with scene ghost objects up to the shorter list, and the
				// next loop hides any surplus scene ghosts.
				for (int i = 0; i < Data.LinearGhosts.Count && i < LinearGhosts.Count; i++)
				{
					DunsfoldLevelData.LinearGhost ldata = Data.LinearGhosts[i];
					LinearGhost ghost = LinearGhosts[i];
					ghost.SetupLinearGhost(ldata.DriveTime, Data.Distance, ldata.CarID, ldata.CarPerformance);

					Debug.Log(ghost.name + " Perrrrformance @ " + ldata.CarPerformance);
				}

				for (int i = Data.LinearGhosts.Count; i < LinearGhosts.Count; i++)
				{
					if (LinearGhosts[i])
						LinearGhosts[i].gameObject.SetActive(false);
				}
			}
			if (Data == null || Data.LinearGhosts == null)
			{
				foreach (LinearGhost ghost in LinearGhosts)
				{
					if (ghost) ghost.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			foreach (LinearGhost ghost in LinearGhosts)
			{
				if (ghost) ghost.gameObject.SetActive(false);
			}
		}
	}

	public override void CubesPicked(int CubeTypeIndex, int SelectedCount)
	{
		// Before the start, a type 0 pick is a foul start: it plays the sound and notifies
		// onFoulEvent subscribers. Other types are ignored.
		if (!started)
		{
			if (CubeTypeIndex == 0)
			{
				MasterAudio.PlaySound(FoulStartSound);

				onFoulEvent?.Invoke();
			}
		}
		else
		{
			if (CubeTypeIndex == 0)
				if (longestChain < SelectedCount)
					longestChain = SelectedCount;
			// Type 0 accelerates by the count, type 1 steers by the negative count, and type 2
			// steers by the positive count.
			switch (CubeTypeIndex)
			{
				case 0:
					Accelerate(SelectedCount);
					break;
				case 1:
					Steer(-SelectedCount);
					break;
				case 2:
					Steer(SelectedCount);
					break;
			}
			coinsPicked += Delegator.I.picked.coin;
		}
	}

	void SpawnFinishLine(float distance)
	{
		raceDistance = distance;
		GameObject finishLineClone = Instantiate(FinishLineObject, transform, false);
		// The finish line is placed at the given distance along RaceDirection in this object's
		// local space, facing FinishLineLookDirection.
		finishLineClone.transform.localPosition = RaceDirection * distance;
		finishLineClone.transform.localRotation = Quaternion.LookRotation(FinishLineLookDirection, Vector3.up);
	}

	ResultData resultData;

	public void OnGameOver()
    {
		// Stars start at 3 and lose one for each ghost whose DriveTime is below the race duration.
		// For example, ghosts at 40, 50 and 60 seconds and a 55-second run give 1 star.
		starsGained = 3;
		MessageSystem.I.ShowRaceFinish();
		if (Game.I.GameMode == GAMEMODE.DAILIES )
		{
			for (int i = 0; Data.LinearGhosts != null && i < Data.LinearGhosts.Count; i++)
			{
				Debug.Log(Data.LinearGhosts[i].DriveTime + " " + duration + " " + starsGained);
				DunsfoldLevelData.LinearGhost ghost = Data.LinearGhosts[i];
				if (ghost.DriveTime < duration)
				{
					starsGained--;
				}
			}

			DataMaster.I.SetProgress(DataMaster.I.CurrentLevel, starsGained);

			// The reward is looked up at index starsGained - 1, and 4 - starsGained is used as the
			// cube block panel placement.
			int coinReward = DataMaster.I.Difficulties.GetReward(starsGained - 1);
			Difficulty d = DataMaster.I.GetDifficulty(DataMaster.I.CurrentLevel);
			int scoreReward = 0;
			if (d != null)
			{
				scoreReward = Mathf.RoundToInt(longestChain * d.CubePickReward);
			}

			levelResult = new ResultHandler.DunsfoldResultData(
				starsGained,
				coinsPicked,
				coinReward,
				4 - starsGained,
				starsGained > 0,
				duration,//time
				longestChain,
				scoreReward);

			Delegator.I.CubeBlockPanelPlacement(4 - starsGained);

			RaceOverAnalytics(0, duration);
		}


		// The duration becomes the shared score, and sharing happens only when 3 stars were
		// gained.
		resultData = new ResultData { Score = duration };

		PlayerCar.Stop();

		QuestMessages.I.BurnoutDriven(Mathf.FloorToInt(raceDistance), SpawnedCoinsCount);
		ShareSpecialStage(starsGained >= 3);

		GameOver(-1);
	}

	void ShareSpecialStage(bool aValue)
	{
		if (aValue)
		{
			ShareMessages.ShareSpecialStage(DataMaster.I.CurrentLevelType, starsGained, resultData.Score);
		}
	}

	void onSetPostResult(bool success, string msg)
	{
		if (success)
			Debug.Log(msg);
		else
			Debug.LogError(msg);
	}

	public override void LevelLaunched()
	{
		StartCoroutine(DunsUpdate());
        if (GhostCars != null)
        {
            foreach (GhostCar ghostCar in GhostCars)
            {
                if (ghostCar)
                    ghostCar.StartGhosting();
            }
        }
	}

	IEnumerator DunsUpdate()
	{
		if (readySetGoClone)
		{
			readySetGoClone.SetActive(true);
		}
		yield return new WaitForSeconds(ReadySetGoTime);
		StartEvent?.Invoke();
		started = true;

		// Runs every frame until the game state reaches GameOver. Each side of the distance is its
		// position's length scaled by RaceDirection, times the cosine to RaceDirection. For
		// example, a car at z 120 and a scene at z 20, with forward, give 100.
		while (Game.I.state < GameStates.GameOver)
		{
			duration += Time.deltaTime;
			distanceTraveled = (Vector3.Scale(PlayerCar.transform.position, RaceDirection).magnitude *
								Vector3.Dot(PlayerCar.transform.position.normalized, RaceDirection)) -
							   (Vector3.Scale(transform.position, RaceDirection).magnitude *
								Vector3.Dot(transform.position.normalized, RaceDirection));
			yield return null;
		}
	}

	public override void InitChallenge(Challenge challenge)
    {
		if (challenge.IsMultiplayer)
		{
			initMultiplayer(challenge);
		}
		else
		{
			initSingleplayer(challenge);
		}
    }

    private void initMultiplayer(Challenge challenge)
    {
		ChalDunsBurnout tbc = challenge as ChalDunsBurnout;
		if (tbc)
		{
			SpawnFinishLine(tbc.BurnoutLevelData.Distance);
		}
		else
		{
			SpawnFinishLine(Data.Distance);
		}
		initCar(tbc);
    }

    private void initSingleplayer(Challenge challenge)
    {
		ChalDunsBurnout tbc = challenge as ChalDunsBurnout;
		initCar(tbc);
    }

    /// <summary>
    /// The car is set up without a performance value when the level's CarPerfromance is 0, and with
    /// it otherwise.
    /// </summary>
    private void initCar(Challenge.Dunsfold burnout)
    {
		burnout.IsCarAllowed(DataMaster.I.CurrentPlayer.SelectedCarID);
		if (Data.CarPerfromance == 0)
		{
			PlayerCar.Setup(burnout.SelectedVehicleID);
		}
		else
		{
			PlayerCar.Setup(burnout.SelectedVehicleID, Data.CarPerfromance);
		}
    }

    public override BaseLevelData GetData()
	{
		return Data;
	}

	public float GetElapsedTime()
	{
		return duration;
	}

#region Ghosting

	public override void ChallengeCheat(int pos)
	{
		// Sets the duration to 1 whatever pos is.
		this.duration = 1;
	}

	public override ChallengeResultData ChallengeOverRetrieveResult()
	{
		// Reports the time left before FailureTime and the car's RecordSpeed scaled by 3.6.
		ChallengeResultData.DunsfoldBurnout retval = new ChallengeResultData.DunsfoldBurnout(Data.FailureTime - duration, PlayerCar.RecordSpeed * 3.6f);
		return retval;
	}

	public float GetVelocity()
	{
		return PlayerCar.GetVelocity();
	}

	public float GetDistanceTraveled()
	{
		return distanceTraveled;
	}

	public float GetDistanceRemaining()
	{
		// Clamped to the range from 0 to raceDistance, so it reads 0 once the car is past the
		// line.
		return Mathf.Clamp(raceDistance - distanceTraveled, 0, raceDistance);
	}

	/// <summary>
	/// DunsfoldCarEvent implements this contract, so a car can hold one effect and attach or
	/// release its particle emitter.
	/// </summary>
	public interface IFollowCarPEmitter
	{
		ParticleSystem Emitter();
		void EnableEmitter(Transform trans);
		void DisableEmitter();
    }

#endregion
}
