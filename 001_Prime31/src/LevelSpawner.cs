/*
 * Streams a road along ForwardDirection. Setup builds weighted SpawnData from the design and
 * pregenerates blocks behind and ahead of a start block. After that, checkRoutine polls Target
 * every CheckEvery seconds. Blocks behind the SpawnOffset.x look-back are disabled into the
 * reusables pool, and new blocks are laid end to end while the SpawnOffset.y look-ahead is past
 * nextSpawnPoint. actives is kept rear-first, because blocks behind are inserted at index 0 and
 * blocks ahead are appended. For a finite race, the end block is queued as nextBlock once the
 * spawn point reaches raceBoundPoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelSpawner : MonoBehaviour
{
	private static LevelSpawner _inst;
	public static LevelSpawner I
	{
		get
		{
			return _inst;
		}
	}

	[Header("X is back and Y is forward, duh.")]
	public Vector2 SpawnOffset = new Vector2(-50f, 50f);
	private Vector3 offset;
	public Vector3 ForwardDirection;
	public float CheckEvery = 0.1f;

	[Header("Height of the road in the world")]
	public float SpawnHeight;

	[NonSerialized]
	private List<SpawnData> Blocks = new List<SpawnData>();

	public static Transform Target { get; set; }

	private float raceBoundPoint;
	private float trackPoint;
	private bool spawnedEnd;
	private bool raceOver;
	public int DesiredRaceEndPoint { get; set; }

	public List<ReusePair> reusables = new List<ReusePair>();
	public List<ReusePair> actives = new List<ReusePair>();

	/// <summary>
	/// nextSpawnPoint is the front edge of the foremost placed block, and nextDespawnPoint is the
	/// rear edge of actives[0].
	/// </summary>
	private float nextSpawnPoint, nextDespawnPoint;
	private ReusePair nextBlock, endBlock;
	private SpawnData lastBlock;
	private int oddLength = 0;
	private int longestBlock = 0;

	public RaceLevelDesign DefaultDesign;
	public RaceLevelDesign Design {get;set;}

	private bool hasSpawnOrder;
	private int spawnOrderIndex;

	public GameObject BlockRoot;

	private Vector3 lastSpawnPos;

	public event Delegator.Action OnReachedEnd;
	public void ReachedEnd()
	{
		OnReachedEnd?.Invoke();
	}

	private void OnEnable()
	{
		_inst = this;
	}

	/// <summary>
	/// Target must be assigned before this is called, because the debug ray after Pregenerate and
	/// every checkRoutine tick read it without a null check. A distance of 0 makes the road
	/// endless: raceOver starts true, no end block is built, and blocks are never eliminated.
	/// </summary>
	public void Setup(int distance = 0)
	{
		DesiredRaceEndPoint = distance;

		if (!Design)
		{
			Design = DefaultDesign;
		}

		StartCoroutine(afterLevelLoad());

		for (int i = 0; i < Design.Additionals.Count; i++)
		{
			if (Design.Additionals[i])
			{
				// An entry is parented to Target only when FollowTarget is set and Target exists;
				// otherwise it goes under this spawner. Its world pose is kept.
				Instantiate(Design.Additionals[i].AddGameobject, (!Design.Additionals[i].FollowTarget || !Target) ? transform : Target, true);
			}
		}

		if (DesiredRaceEndPoint == 0)
			raceOver = true;

		if (Design.End && !raceOver)
		{
			endBlock = new ReusePair(Design.End, Design.End.CreateHierarchy(BlockRoot), ForwardDirection);
			endBlock.RootObject.name += " [END]";
			endBlock.Disable();
		}
		else if (!Design.End && !raceOver)
			Debug.LogWarning("No end block in design @ "+Design.name);

		if (!raceOver && endBlock != null)
			raceBoundPoint = DesiredRaceEndPoint - (endBlock.SpawnOffset / 2f);

		foreach (var blockData in Design.Blocks)
		{
			var sd = new SpawnData(blockData, ForwardDirection);
			Blocks.Add(sd);
		}

		SetOdds();
		// An order with any out-of-range index is ignored entirely, and picks are then weighted
		// random from the start.
		hasSpawnOrder = ValidateSpawnOrder();
		Pregenerate();

		Debug.DrawRay(Target.transform.position, ForwardDirection * SpawnOffset.y, Color.cyan, 10);

		StartCoroutine(checkRoutine());
	}

	bool ValidateSpawnOrder()
	{
		if (Design.SpawnOrder == null || Design.SpawnOrder.Count == 0)
			return false;

		for (int i = 0; i < Design.SpawnOrder.Count; i++)
		{
			if (Design.Blocks.Count <= Design.SpawnOrder[i] || Design.SpawnOrder[i] < 0)
				return false;
		}	

		return true;
	}

	System.Collections.IEnumerator afterLevelLoad()
	{
		// Waits one frame at a time until loading finishes. If DataMaster is null, the effects are
		// applied at once.
		while (DataMaster.I != null && DataMaster.I.IsLoading)
		{
			yield return null;
		}

		//Set the fog fresh off the DataMaster's loading
		Design.Effects.ApplyEnvironmentals();
	} 

	void Pregenerate()
	{
		// Signed distance along ForwardDirection. For example, local position (3,0,-12) with
		// forward (0,0,1) gives magnitude 12 and sign -1, so -12.
		trackPoint = Vector3.Scale(BlockRoot.transform.localPosition, ForwardDirection).magnitude * Mathf.Sign(Vector3.Dot(BlockRoot.transform.localPosition, ForwardDirection));

		float offsets = 0;

		var startBlock = Design.Start;
		if (startBlock == null)
		{
			Debug.LogWarning("No startblock in design @ " + Design.name);
			startBlock = GetRandomBlock().GetBlock();
		}

		var rp = new ReusePair(startBlock, startBlock.CreateHierarchy(BlockRoot), ForwardDirection);
		actives.Add(rp);
		rp.RootObject.transform.position = transform.position;
		rp.RootObject.name += " [START]";
		rp.RootObject.transform.position = new Vector3(rp.RootObject.transform.position.x, SpawnHeight, rp.RootObject.transform.position.z);

		offsets = rp.SpawnOffset;

		// The start block is centred on trackPoint, so both edges sit half its length away.
		nextSpawnPoint = (trackPoint + ((offsets) / 2f));
		nextDespawnPoint = (trackPoint - ((offsets) / 2f));

		int safeCheck = 0;
		// Fills backwards until the rear edge lies more than one rear-block length beyond the
		// look-back point. Each of these loops is capped at 100 blocks.
		while ((trackPoint + SpawnOffset.x) - actives[0].SpawnOffset < nextDespawnPoint && safeCheck < 100)
		{
			PregenerateBehind();
			safeCheck++;

			if (safeCheck == 100)
				Debug.LogError("???? WTF, YOU DOMP");
		}

		safeCheck = 0;
		var firstDesignRandom = GetRandomBlock(hasSpawnOrder);

		if (firstDesignRandom != null)
		{
			nextBlock = new ReusePair(firstDesignRandom.GetBlock(), firstDesignRandom.GetBlock().CreateHierarchy(BlockRoot), ForwardDirection);
		}

		while (trackPoint + SpawnOffset.y > nextSpawnPoint && safeCheck < 100)
		{
			SpawnNextObject();
			safeCheck++;
		}
	}

	void PregenerateBehind()
	{
		var sd = GetRandomBlock();

		ReusePair rp = new ReusePair(sd.GetBlock(), sd.GetBlock().CreateHierarchy(BlockRoot), ForwardDirection);

		var offsets = rp.SpawnOffset;

		actives.Insert(0, rp);
		// Each new rear block is centred half its length behind the current rear edge. The rear
		// edge then moves back by its full length.
		rp.RootObject.transform.localPosition = (nextDespawnPoint - offsets / 2) * ForwardDirection;
		rp.RootObject.transform.localPosition = new Vector3(rp.RootObject.transform.localPosition.x, SpawnHeight, rp.RootObject.transform.localPosition.z);
		rp.Enable();

		Debug.DrawRay((nextDespawnPoint - offsets / 2) * ForwardDirection, Vector3.up, Color.red, 15);

		lastSpawnPos = rp.RootObject.transform.position;

		nextDespawnPoint -= offsets;
	}

	/// <summary>
	/// Places the block chosen on the previous call, then chooses, pools or creates the following
	/// one and keeps it disabled as nextBlock. This is why Pregenerate sets nextBlock first.
	/// </summary>
	void SpawnNextObject()
	{
		var sd = GetRandomBlock(hasSpawnOrder);

		if (nextBlock == null)
		{
			nextBlock = FindReusable(sd.GetBlock());
		}

		if (nextBlock == null)
		{
			nextBlock = new ReusePair(sd.GetBlock(), sd.GetBlock().CreateHierarchy(BlockRoot), ForwardDirection);
		}
		var offsets = nextBlock.SpawnOffset;
		actives.Add(nextBlock);
		// Centred half its length ahead of the current front edge. For example, a front edge at 30
		// and a 20-long block give a centre at 40, and the front edge moves to 50.
		nextBlock.RootObject.transform.localPosition = (nextSpawnPoint + offsets/2)*ForwardDirection;
		nextBlock.RootObject.transform.localPosition = new Vector3(nextBlock.RootObject.transform.localPosition.x, SpawnHeight, nextBlock.RootObject.transform.localPosition.z);
		nextBlock.Enable();

		lastSpawnPos = nextBlock.RootObject.transform.position;

		if (!spawnedEnd && raceOver && endBlock != null)
		{
			//Place the end

			offsets = endBlock.SpawnOffset;
			endBlock.RootObject.transform.localPosition = (nextSpawnPoint + offsets/2) * ForwardDirection;
			endBlock.RootObject.transform.localPosition = new Vector3(endBlock.RootObject.transform.localPosition.x, SpawnHeight, endBlock.RootObject.transform.localPosition.z);
			endBlock.Enable();

			actives.Add(endBlock);
			spawnedEnd = true;
		}

		sd = GetRandomBlock(hasSpawnOrder);
		nextBlock = FindReusable(sd.GetBlock());

		if (nextBlock == null)
		{
			nextBlock = new ReusePair(sd.GetBlock(), sd.GetBlock().CreateHierarchy(BlockRoot), ForwardDirection);
		}

		nextBlock.Disable();

		nextSpawnPoint += offsets;

		// Once the front edge reaches the bound, the just-chosen block goes back to the pool and
		// the end block becomes the next to place. All blocks are re-enabled for anything spawned
		// afterwards.
		if (!raceOver && nextSpawnPoint >= raceBoundPoint)
		{
			reusables.Add(nextBlock);
			raceOver = true;
			nextBlock = endBlock;
			EnableAllBlocks();
		}
	}

	/// <summary>
	/// Forces the finish from outside. It does the same switch as reaching the bound, and does
	/// nothing when the design had no end block.
	/// </summary>
	public void SpawnEndBlock()
	{
		if (endBlock == null)
			return;

		reusables.Add(nextBlock);
		raceOver = true;
		nextBlock = endBlock;
		EnableAllBlocks();
	}

	/// <summary>
	/// Each tick handles at most one despawn and one spawn, so a target moving faster than that can
	/// outrun the look-ahead for a few ticks.
	/// </summary>
	System.Collections.IEnumerator checkRoutine()
	{
		while (true)
		{
			trackPoint = Vector3.Scale(Target.localPosition, ForwardDirection).magnitude * Mathf.Sign(Vector3.Dot(Target.transform.localPosition,ForwardDirection));

			// The rearmost block is recycled once the look-back point passes its front edge. For
			// example, a 20-long block starting at 0 with look-back -50 goes when trackPoint
			// exceeds 70.
			if (trackPoint + SpawnOffset.x > nextDespawnPoint+actives[0].SpawnOffset)
			{
				nextDespawnPoint += actives[0].SpawnOffset;

				// The end block is never pooled, so FindReusable cannot hand it out as an ordinary
				// block.
				if (actives[0] != endBlock)
				{
					AddForReuse(actives[0]);
				}
				else
				{
					actives[0].Disable();
				}
				actives.RemoveAt(0);
			}
			if (trackPoint + SpawnOffset.y > nextSpawnPoint)
			{
				SpawnNextObject();
			}
			yield return new WaitForSeconds(CheckEvery);
		}
	}

	/// <summary>
	/// Matches by block asset reference and removes the match from the pool. Returns null when none
	/// is free.
	/// </summary>
	public ReusePair FindReusable(RaceLevelBlock blockRef)
	{
		var ret = reusables.Find(o => o.BlockRef == blockRef);
		if (ret != null)
			reusables.Remove(ret);

		return ret;
	}

	public void AddForReuse(ReusePair pair)
	{
		pair.Disable();
		reusables.Add(pair);
	}

	/// <summary>
	/// Builds cumulative ranges over the spawnable blocks. For example, weights 3, 1 and 2 give
	/// bases 0, 3 and 4 and oddLength 6. longestBlock only ever grows.
	/// </summary>
	public void SetOdds()
	{
		oddLength = 0;

		foreach (var bd in Blocks)
		{
			if (!bd.CanSpawn)
				continue;

			bd.SpawnBase = oddLength;
			oddLength += bd.BlockRef.SpawnWeight;

			if (longestBlock < Mathf.RoundToInt(bd.SpawnOffset))
				longestBlock = Mathf.RoundToInt(bd.SpawnOffset);
		}
	}

	public void EnableAllBlocks()
	{
		foreach (var bd in Blocks)
		{
			bd.CanSpawn = true;
		}
		SetOdds();
	}

	/// <summary>
	/// Disables any block whose length would carry the front edge past the bound. Only
	/// EnableAllBlocks turns blocks back on.
	/// </summary>
	public void EliminateBlocks()
	{
		foreach (var bd in Blocks)
		{
			if (nextSpawnPoint + bd.SpawnOffset > raceBoundPoint)
			{
				bd.CanSpawn = false;
			}
		}
	}

	/// <summary>
	/// Indices from the design order are served in sequence until they run out. After that, a pick
	/// is weighted random.
	/// </summary>
	public SpawnData GetRandomBlock(bool useSpawnOrder = false)
	{
		if (useSpawnOrder && spawnOrderIndex < Design.SpawnOrder.Count)
		{
			var buffer = Blocks[Design.SpawnOrder[spawnOrderIndex]];
			spawnOrderIndex++;

			return buffer;
		}

		// Elimination starts only once the front edge is within one longest block of the bound.
		if (nextSpawnPoint > raceBoundPoint-longestBlock && !raceOver)
		{
			EliminateBlocks();
			SetOdds();
		}

		SpawnData ret = null;

		for (int i = 0; ret == null && i < 50; i++)
		{
			// Range with int arguments excludes the maximum, so rand lies in [0, oddLength).
			var rand = UnityEngine.Random.Range(0, oddLength);
			for (int j = 0; j < Blocks.Count; j++)
			{
				if (Blocks[j].GetSpawnMin() <= rand && rand < Blocks[j].GetSpawnMax())
				{
					ret = Blocks[j];
				}
			}

			// Rejects a repeat that has hit its cap. For example, with MaxInARow 2, A then A are
			// accepted, and a third A is redrawn. A cap of 0 means unlimited.
			if (lastBlock == ret && ret.GetMaxSpawnCountInRow() != 0 && ret.GetMaxSpawnCountInRow() <= ret.SpawnedInARow)
				ret = null;

			// Picking a different block resets every streak counter; the chosen block's counter
			// then becomes 1.
			if (ret != lastBlock && ret != null)
			{
				lastBlock = ret;
				for (int i2 = 0; i2 < Blocks.Count; i2++)
				{
					Blocks[i2].SpawnedInARow = 0;
				}
			}
			if (ret != null)
				ret.SpawnedInARow += 1;
		}
		// After 50 rejected draws, the first block is used regardless of caps.
		if (ret == null)
		{
			ret = Blocks[0];
		}
		return ret;
	}

	private void OnDrawGizmos()
	{
		if (Target)
		{
			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(lastSpawnPos, 0.5f);

			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(lastSpawnPos + ForwardDirection * nextSpawnPoint, 0.5f);

			Gizmos.DrawRay(Target.position, ForwardDirection * SpawnOffset.y);

			Gizmos.color = Color.blue;
			Gizmos.DrawRay(Target.position, ForwardDirection * SpawnOffset.x);

			Gizmos.DrawSphere(ForwardDirection * raceBoundPoint, 1f);

			Gizmos.color = Color.green;
			Gizmos.DrawSphere(ForwardDirection * DesiredRaceEndPoint, 1f);
		}
	}

	public class SpawnData
	{
		public float SpawnOffset;
		public int SpawnedInARow = 0;
		public bool CanSpawn = true;

		public SpawnData(RaceLevelBlockData bd, Vector3 fwd)
		{
			BlockRef = bd;
			CalculateOffset(fwd);
		}

		public RaceLevelBlockData BlockRef { get; set; }
		public int SpawnBase { get; set; }

		/// <summary>
		/// Length along fwd: the prefab renderer's extents, rescaled by the design scale over the
		/// prefab's scale, then doubled.
		/// </summary>
		void CalculateOffset(Vector3 fwd)
		{
			var originalLocScale = BlockRef.Block.Objects.Prefab.transform.localScale;
			var currentLocScale = BlockRef.Block.Objects.LocScale;
			var division = new Vector3(currentLocScale.x / originalLocScale.x, currentLocScale.y / originalLocScale.y, currentLocScale.z / originalLocScale.z);
			SpawnOffset = Vector3.Scale(Vector3.Scale(BlockRef.Block.Objects.Prefab.GetComponent<MeshRenderer>().bounds.extents, division), fwd).magnitude * 2;
		}

		public RaceLevelBlock GetBlock()
		{
			return BlockRef.Block;
		}

		public int GetMaxSpawnCountInRow()
		{
			return BlockRef.MaxInARow;
		}

		public int GetSpawnMin()
		{
			return SpawnBase;
		}

		public int GetSpawnMax()
		{
			return SpawnBase + BlockRef.SpawnWeight;
		}
	}

	public class ReusePair
	{
		public ReusePair(RaceLevelBlock blockRef, GameObject rootObj, Vector3 ForwardVector)
		{
			BlockRef = blockRef;
			RootObject = rootObj;
			// The sign lets turns to either side around y give different rotation directions,
			// since Vector3.Angle is always unsigned.
			int sign = (Vector3.Cross(Vector3.forward, ForwardVector).y >= 0 ? 1 : -1);
			{
				float degrees = sign * Vector3.Angle(Vector3.forward, ForwardVector);
				// For example, ForwardVector (1,0,0) gives a cross product with y = 1 and an angle
				// of 90, so +90 about BlockUp, while (-1,0,0) gives -90. The length is measured
				// along Vector3.forward, which is in the block's own frame.
				RootObject.transform.localRotation = Quaternion.LookRotation(BlockRef.BlockForward, BlockRef.BlockUp) * Quaternion.AngleAxis(degrees, BlockRef.BlockUp);
				SpawnOffset = BlockRef.CalculateOffset(Vector3.forward);
			}
		}

		public RaceLevelBlock BlockRef { get; set; }
		public GameObject RootObject { get; set; }
		public float SpawnOffset { get; set; }
		public int SpawnBase { get; set; }

		public void Enable()
		{
			RootObject.SetActive(true);
		}

		public void Disable()
		{
			RootObject.SetActive(false);
		}
	}
}
