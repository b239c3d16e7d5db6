/*
 * Moves itself along TrackDirection to follow a car and spawns pooled coins as the car passes
 * distances listed in the level data. Start reads those distances and disables the component if
 * there are none. Update then calls checkForSpawn each frame. A coin is taken from Reusables or
 * instantiated as a child, then placed at a local spawn point.
 */
using System.Collections.Generic;
using UnityEngine;

public class DunsfoldCoinSpawner : MonoBehaviour
{
	[Header("Spawn points in localspace")]
	public bool SpawnBetweenTwoFirstPoints = true;
	public List<Vector3> SpawnPivots;
	public CoinTrigger CoinPrefab;

    public List<CoinTrigger> Reusables { get; set; }

	public DunsCar FollowTarget;
	public Vector3 TrackDirection = Vector3.forward;

	public bool AllowSpawnAtSamePoint;

	/// <summary>
	/// The index of the previous pivot starts at -1, so any first pick counts as different.
	/// </summary>
	int lastSpawnPoint = -1;
	int coinSpawnTracking = 0;
	float startOffset;
	private float trackDistance;
	float nextCoinSpawn;

	const float MIN_SPAWN_DIST = 50;

	private DunsfoldLevelData levelData;

	void Start()
	{
		Reusables = new List<CoinTrigger>();
		levelData = (DunsfoldLevelData)Delegator.I.CurrentScene.GetData();

		startOffset = getTrackDistance();

		if (levelData == null || levelData.SpawnCoinsAtDistance == null || levelData.SpawnCoinsAtDistance.Count == 0)
		{
			Debug.LogWarning("No coins for you, provided list was null");
			enabled = false;
		}


		if (levelData == null || levelData.SpawnCoinsAtDistance == null || levelData.SpawnCoinsAtDistance.Count == 0)
		{
			enabled = false;
			Debug.Log("No coins to spawn o_O");
			return;
		}
		// The first threshold is measured from the car's starting distance, and each entry is
		// raised to at least MIN_SPAWN_DIST. For example, a start of 20 and an entry of 30 give
		// 70.
		nextCoinSpawn = startOffset + Mathf.Max(levelData.SpawnCoinsAtDistance[coinSpawnTracking], MIN_SPAWN_DIST);
		checkForSpawn();
	}

	float getTrackDistance()
	{
		var parse = Vector3.Scale(FollowTarget.transform.position, TrackDirection);
		// The length of the position scaled by TrackDirection, signed by the dot product of
		// TrackDirection and the normalised position. With forward and a position of (3,0,-40),
		// this gives -40.
		return parse.magnitude * Mathf.Sign(Vector3.Dot(TrackDirection, FollowTarget.transform.position.normalized));
	}

	CoinTrigger getCoin()
	{
		CoinTrigger retval = Reusables.Count > 0 ? Reusables[0] : null;
		if (retval == null)
		{
			retval = Instantiate(CoinPrefab, transform, false);
		}
		else
			Reusables.Remove(retval);

		retval.ResetObject();
		return retval;
	}

	void SpawnCoin()
	{
		CoinTrigger coin = getCoin();
		coin.SpawnOffset = getRandomPoint();
		coin.transform.localPosition = coin.SpawnOffset;
		Debug.Log("Spawned le Coin ... count @ " + coinSpawnTracking);

	}

	Vector3 getRandomPoint()
	{
		if (SpawnPivots == null || SpawnPivots.Count == 0)
			return Vector3.zero;

		// With the flag set and at least two pivots, the coin lands anywhere on the segment
		// between the first two pivots.
		if (SpawnBetweenTwoFirstPoints && SpawnPivots.Count > 1)
		{
			return Vector3.Lerp(SpawnPivots[0], SpawnPivots[1], UnityEngine.Random.Range(0f, 1f));
		}

		int MAX_ITERATIONS = 25;
		// There are up to 25 tries to find a pivot different from the last one. If none is found,
		// or repeats are allowed, the final line picks any index.
		for (int i = 0; i < MAX_ITERATIONS && !AllowSpawnAtSamePoint; ++i)
		{
			int randomIndex = Random.Range(0, SpawnPivots.Count);
			if (randomIndex != lastSpawnPoint)
			{
				lastSpawnPoint = randomIndex;
				return SpawnPivots[randomIndex];
			}
		}

		return SpawnPivots[Random.Range(0, SpawnPivots.Count)];
	}

	private void checkForSpawn()
	{
		trackDistance = getTrackDistance();
		transform.localPosition = trackDistance * TrackDirection;
		// At most one coin spawns per frame, and none spawn once every listed distance has been
		// used.
		if (coinSpawnTracking < levelData.SpawnCoinsAtDistance.Count &&
			trackDistance > nextCoinSpawn)
		{
			SpawnCoin();

			coinSpawnTracking++;
			if (coinSpawnTracking < levelData.SpawnCoinsAtDistance.Count)
			{
				// This and the later thresholds are compared with the raw track distance, without
				// adding startOffset.
				nextCoinSpawn = Mathf.Max(levelData.SpawnCoinsAtDistance[coinSpawnTracking], MIN_SPAWN_DIST);
			}
		}
	}


	void onCoinDisable(CoinTrigger obj)
	{
		// Puts a coin back into the pool that getCoin draws from first.
		Reusables.Add(obj);
	}

	public void Update()
	{
		checkForSpawn();
	}

	void OnDrawGizmosSelected()
	{
		if (SpawnPivots != null)
		{
			foreach (Vector3 v in SpawnPivots)
			{
				Gizmos.color = Color.yellow;
				Gizmos.DrawSphere(transform.position + v, 0.25f);
			}
		}
	}
}
