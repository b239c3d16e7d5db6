/*
 * Schedules timed challenges grouped into blocks by challenge type, keeps one live indexer per
 * block, and carries active and finished indexers through the player's save data.
 * OnPlayerDataLoaded must run first: it rebuilds blocks from DataMaster's challenge list, attaches
 * images, restores saved indexers, then updateChallenges retires ended indexers and adds one for
 * each block that lacks one. Each indexer holds its own instantiated copy of a block challenge,
 * whose start and end ticks come from the block's cycle, offset and duration, or from special
 * times on cloned challenges. Level-ups go through CheckForNewUnlocks, and push notifications
 * re-fetch challenges and rerun the update.
 */
using Firebase.Messaging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeManager : ScriptableObject
{
	[Serializable]
	public class ChallengeBlock : IComparable<ChallengeBlock>
	{
		/// <summary>
		/// Offset added to the indexer's StartCycle to get the challenge start tick in
		/// setChallengeTicks.
		/// </summary>
		public ChallengeSpan EnabledAtTime;

		/// <summary>
		/// Added to the computed start tick to get the end tick.
		/// </summary>
		public ChallengeSpan ActiveDuration;

		public List<Challenge> Challenges = new List<Challenge>();

		public Challenge FindChallengeByID(string id)
		{
			if (Challenges == null)
			{
				return null;
			}
			foreach (Challenge challenge in Challenges)
			{
				if (challenge._id == id)
				{
					return challenge;
				}
			}
			return null;
		}

		public int CompareTo(ChallengeBlock other)
		{
			return ((long)EnabledAtTime).CompareTo((long)other.EnabledAtTime);
		}

		/// <summary>
		/// Picks the last unlocked challenge in list order, which after organizeChallengesToBlocks
		/// sorts the list is the last one by the challenge ordering; on an empty list or none
		/// unlocked both outs stay null and it returns false. The new indexer carries only the
		/// block index, so the caller fills in the cycle and card.
		/// </summary>
		public bool FetchActiveIndexer(int blockIndex, out ActiveChallengeIndexer aci, out Challenge chal)
		{
			aci = null;
			chal = null;
			if (Challenges == null || Challenges.Count == 0)
			{
				return false;
			}
			chal = Challenges.LastOrDefault((Challenge c) => c.IsUnlocked);
			if (chal == null)
			{
				return false;
			}
			aci = new ActiveChallengeIndexer(blockIndex);
			return true;
		}
	}

	/// <summary>
	/// Per-block record kept in the player's save; the challenge reference is a private field
	/// without SerializeField, so Unity serialization skips it and it must be re-attached after a
	/// copy or a load.
	/// </summary>
	[Serializable]
	public class ActiveChallengeIndexer
	{
		public bool SeedHasBeenInitialized;

		public UnityEngine.Random.State lastState;

		public int BlockIDX;

		public long StartCycle;

		public int UnlocksAfterLevel;

		public string ChallengeType;

		public string ChallengeID;

		public bool PlayerHasParticipated;

		public bool IsSpecialChallenge;

		public string HighscoresJSON;

		public int ChallengeIDX;

		public string NamesJSON;

		public long LastAIUpdate;

		private Challenge challenge;

		/// <summary>
		/// Start after end gives an empty window until cloneChallenge sets both values; only read
		/// when IsSpecialChallenge is true.
		/// </summary>
		public long specialStartTime = long.MaxValue;

		public long specialEndTime = long.MinValue;

		/// <summary>
		/// Entries are treated as expiry ticks: updatePlayerAttempts drops each one earlier than
		/// now.
		/// </summary>
		public List<long> PlayerAttempts = new List<long>();

		public bool OneHourRemaining { get; set; }

		public Challenge GetChallenge
		{
			get
			{
				return challenge;
			}
			// Links the challenge back to this indexer; assigning null throws here.
			set
			{
				challenge = value;
				challenge.OwnerChallengeIndexer = this;
			}
		}

		/// <summary>
		/// Negative once EndTime has passed.
		/// </summary>
		public TimeSpan RemainingTime => new TimeSpan(GetChallenge.EndTime - DataMaster.UtcNow.Ticks);

		public ActiveChallengeIndexer(int blockIDX)
		{
			BlockIDX = blockIDX;
		}

		/// <summary>
		/// The JSON round trip copies only serialized fields, so the challenge is copied
		/// separately, and the setter points the copy's owner at the new indexer.
		/// </summary>
		public ActiveChallengeIndexer GetCopy()
		{
			string json = JsonUtility.ToJson(this);
			ActiveChallengeIndexer activeChallengeIndexer = JsonUtility.FromJson<ActiveChallengeIndexer>(json);
			activeChallengeIndexer.GetChallenge = GetChallenge.GetCopy();
			return activeChallengeIndexer;
		}

		/// <summary>
		/// Recomputes and writes the unlock flag onto the challenge: UnlocksAfterLevel 0 is always
		/// unlocked, otherwise UnlocksAfterLevel 4 requires level 5 to be unlocked.
		/// </summary>
		public bool IsUnlocked()
		{
			GetChallenge.IsUnlocked = UnlocksAfterLevel == 0 || DataMaster.I.IsLevelUnlocked(UnlocksAfterLevel + 1);
			GetChallenge.UnlockedAtLevel = UnlocksAfterLevel;
			return GetChallenge.IsUnlocked;
		}

		/// <summary>
		/// Both bounds are strict, so at exactly StartTime the challenge is neither active nor
		/// expired.
		/// </summary>
		public bool IsActive()
		{
			DateTime utcNow = DataMaster.UtcNow;
			return utcNow.Ticks > GetChallenge.StartTime && DataMaster.UtcNow.Ticks < GetChallenge.EndTime;
		}

		public bool IsExpired()
		{
			return DataMaster.UtcNow.Ticks > GetChallenge.EndTime;
		}
	}

	[Serializable]
	public struct ChallengeSpan
	{
		public int Days;

		public int Hours;

		public int Minutes;

		/// <summary>
		/// Converts to 100 ns ticks: Days 1, Hours 2, Minutes 30 gives 864e9 + 72e9 + 18e9 = 954e9
		/// ticks, the same span as the TimeSpan conversion.
		/// </summary>
		public static implicit operator long(ChallengeSpan span)
		{
			return 864000000000L * span.Days + 36000000000L * span.Hours + 600000000L * span.Minutes;
		}

		public static implicit operator TimeSpan(ChallengeSpan span)
		{
			return new TimeSpan(span.Days, span.Hours, span.Minutes, 0);
		}
	}

	[Serializable]
	public struct ChallengeImage
	{
		public string Name;

		public Sprite Image;

		public string CustomDescriptionTextID;
	}

	/// <summary>
	/// Set by Awake to the most recent instance.
	/// </summary>
	public static ChallengeManager I;

	public List<ChallengeBlock> ChallengeBlocks = new List<ChallengeBlock>();

	public List<ChallengeImage> ChallengeImages;

	public float UpdateEverySeconds = 1f;

	protected bool initialized;

	public List<ActiveChallengeIndexer> ChallengeIndexers { get; set; }

	public List<ActiveChallengeIndexer> FinishedChallengeIndexers { get; set; }

	public int ActiveChallengeCount
	{
		get
		{
			int num = 0;
			for (int i = 0; i < ChallengeIndexers.Count; i++)
			{
				// IsActive is tested first, so IsUnlocked, which writes to the challenge, runs
				// only for active indexers.
				num += ((!ChallengeIndexers[i].IsActive() || !ChallengeIndexers[i].IsUnlocked()) ? 0 : 1);
			}
			return num;
		}
	}

	public int FinishedChallengeCount => FinishedChallengeIndexers.Count;

	public virtual void Awake()
	{
		ChallengeIndexers = new List<ActiveChallengeIndexer>();
		FinishedChallengeIndexers = new List<ActiveChallengeIndexer>();
		// Only ChallengesSinglePlayer keeps the blocks serialized on the asset; the save hook is
		// added only in play mode.
		if (GetType() != typeof(ChallengesSinglePlayer))
		{
			ChallengeBlocks.Clear();
		}
		I = this;
		if (Application.isPlaying)
		{
			Delegator.onPlayerDataBeforeSave += onPlayerDataBeforeSave;
		}
	}

	public List<Challenge> GetChallenges()
	{
		updateChallenges();
		List<Challenge> list = new List<Challenge>();
		foreach (ActiveChallengeIndexer challengeIndexer in ChallengeIndexers)
		{
			challengeIndexer.IsUnlocked();
			list.Add(challengeIndexer.GetChallenge);
		}
		return list;
	}

	/// <summary>
	/// Callers must check FinishedChallengeCount first, as an empty list throws; the entry is
	/// removed even when it is locked and null is returned.
	/// </summary>
	public Challenge GetFinishedChallenge()
	{
		Challenge result = null;
		if (FinishedChallengeIndexers[0].IsUnlocked())
		{
			result = FinishedChallengeIndexers[0].GetChallenge;
		}
		FinishedChallengeIndexers.RemoveAt(0);
		return result;
	}

	/// <summary>
	/// Reports at most one unlock per block, for the first challenge in list order whose
	/// UnlocksAfterLevel + 1 equals level, after marking every such challenge unlocked.
	/// </summary>
	public bool CheckForNewUnlocks(int level, out List<ChallengeUnlock> newUnlocks)
	{
		bool result = false;
		newUnlocks = null;
		foreach (ChallengeBlock block in ChallengeBlocks)
		{
			// True when no tracked indexer has a challenge that is both unlocked and active; it
			// reads only ChallengeIndexers, so it is the same for every block.
			bool flag = ChallengeIndexers.TrueForAll((ActiveChallengeIndexer o) => !o.GetChallenge.IsUnlocked || !o.GetChallenge.IsActive());
			foreach (Challenge challenge2 in block.Challenges)
			{
				if (challenge2.UnlocksAfterLevel + 1 == level)
				{
					challenge2.IsUnlocked = true;
				}
			}
			ChallengeUnlock challengeUnlock = null;
			for (int i = 0; i < block.Challenges.Count && challengeUnlock == null; i++)
			{
				Challenge challenge = block.Challenges[i];
				if (challenge.UnlocksAfterLevel + 1 != level)
				{
					continue;
				}
				result = true;
				if (newUnlocks == null)
				{
					newUnlocks = new List<ChallengeUnlock>();
				}
				challengeUnlock = new ChallengeUnlock();
				int num = block.Challenges.IndexOf(challenge);
				int num2 = ChallengeBlocks.IndexOf(block);
				ActiveChallengeIndexer activeChallengeIndexer = ChallengeIndexers.Find((ActiveChallengeIndexer o) => o.BlockIDX == num2);
				if (activeChallengeIndexer == null)
				{
					addBlock(block, num2, challenge.StartTime);
					activeChallengeIndexer = ChallengeIndexers.Find((ActiveChallengeIndexer o) => o.BlockIDX == num2);
					if (activeChallengeIndexer == null)
					{
						UnityEngine.Debug.LogError("Challenge indexer was null blockidx=" + num2 + " tieridx=" + num);
						// The unlock already created stops the loop, so this block reports
						// nothing.
						continue;
					}
				}
				// Block's first challenge while its window runs is READY, an ended window is
				// EXPIRED, a window not yet started replaces the card, and an active window for a
				// later challenge is RUNNING.
				if (num == 0 && activeChallengeIndexer.IsActive())
				{
					challengeUnlock.State = ChallengeUnlock.CHALLENGE_UNLOCK.READY;
				}
				else if (activeChallengeIndexer.IsExpired())
				{
					challengeUnlock.State = ChallengeUnlock.CHALLENGE_UNLOCK.EXPIRED;
				}
				else if (!activeChallengeIndexer.IsActive())
				{
					updateChallengeCard(activeChallengeIndexer, challenge);
					challenge = activeChallengeIndexer.GetChallenge;
					// With nothing else running, the first challenge gets a special copy whose
					// window opened one day (864e9 ticks) ago, so it can be played at once.
					if (num == 0 && flag)
					{
						challenge = cloneChallenge(ref activeChallengeIndexer, block, 864000000000L);
						challengeUnlock.State = ChallengeUnlock.CHALLENGE_UNLOCK.READY;
					}
					else
					{
						challengeUnlock.State = ChallengeUnlock.CHALLENGE_UNLOCK.WAIT;
					}
				}
				else
				{
					challengeUnlock.State = ChallengeUnlock.CHALLENGE_UNLOCK.RUNNING;
				}
				challengeUnlock.Challenge = challenge;
				newUnlocks.Add(challengeUnlock);
			}
		}
		return result;
	}

	/// <summary>
	/// Replaces aci through ref with a fresh indexer from addBlock for the same block and cycle,
	/// gives its challenge an id from the indexer's hash code, and sets a special window from now
	/// minus preSimulationInterval up to the new card's StartTime; LastAIUpdate starts at the
	/// window start. Returns null when aci is null or the block has no unlocked challenge.
	/// </summary>
	protected Challenge cloneChallenge(ref ActiveChallengeIndexer aci, ChallengeBlock block, long preSimulationInterval)
	{
		if (aci != null)
		{
			aci = addBlock(block, aci.BlockIDX, aci.StartCycle);
			if (aci != null)
			{
				Challenge challenge = aci.GetChallenge;
				int num = aci.GetHashCode();
				challenge._id = num.ToString();
				fixNullElement(aci);
				aci.IsSpecialChallenge = true;
				long startTime = aci.GetChallenge.StartTime;
				aci.specialStartTime = aci.LastAIUpdate = DataMaster.UtcNow.Ticks - preSimulationInterval;
				aci.specialEndTime = startTime;
				setChallengeTicks(aci);
				return aci.GetChallenge;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Uses the same level test as CheckForNewUnlocks, so a true result means that call will find
	/// at least one match.
	/// </summary>
	public bool UnlockPreRequestMet(int level)
	{
		foreach (ChallengeBlock challengeBlock in ChallengeBlocks)
		{
			foreach (Challenge challenge in challengeBlock.Challenges)
			{
				if (level == challenge.UnlocksAfterLevel + 1)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The challenge is matched by reference among tracked indexers; the callback gets null when
	/// none matches and is only passed on for multiplayer challenges, while the score goes to
	/// analytics for both kinds.
	/// </summary>
	public virtual void UpdateResult(Challenge challenge, ChallengeResultData resData, Action<Challenge> callback)
	{
		ActiveChallengeIndexer activeChallengeIndexer = ChallengeIndexers.Find((ActiveChallengeIndexer o) => o.GetChallenge == challenge);
		if (activeChallengeIndexer == null)
		{
			UnityEngine.Debug.LogError("Challenge was null >:(");
			callback(null);
			return;
		}
		if (challenge.IsMultiplayer)
		{
			challenge.UpdateResult(resData, callback);
		}
		AnalyticsHandler.I.TrySendToGameAnalytics("Challenges:" + challenge._id + ":Score", resData.Score);
	}

	/// <summary>
	/// A ScriptableObject cannot run coroutines, so a MonoBehaviour hosts the update routine.
	/// </summary>
	public void StartRoutine(MonoBehaviour mono)
	{
		mono.StartCoroutine(updateEvents());
	}

	/// <summary>
	/// Saved active indexers are re-linked to their challenge when missing and dropped when that
	/// challenge is no longer in DataMaster's list or their ChallengeID is already tracked; the
	/// index steps back after each RemoveAt so no entry is skipped.
	/// </summary>
	public virtual void OnPlayerDataLoaded()
	{
		organizeChallengesToBlocks();
		finishDeserialization();
		PlayerData currentPlayer = DataMaster.I.CurrentPlayer;
		for (int num = 0; num < currentPlayer.ActiveChallenges.Count; num++)
		{
			ActiveChallengeIndexer idx = currentPlayer.ActiveChallenges[num];
			if (idx.GetChallenge == null)
			{
				findChallenge(idx);
			}
			if (DataMaster.I.Challenges.Contains(idx.GetChallenge))
			{
				if (ChallengeIndexers.Find((ActiveChallengeIndexer o) => o.ChallengeID == idx.ChallengeID) == null)
				{
					ChallengeIndexers.Add(idx);
				}
				else
				{
					currentPlayer.ActiveChallenges.RemoveAt(num);
					num--;
				}
			}
			else
			{
				currentPlayer.ActiveChallenges.RemoveAt(num);
				num--;
			}
		}
		using (List<ActiveChallengeIndexer>.Enumerator enumerator = currentPlayer.FinishedChallenges.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				ActiveChallengeIndexer idx = enumerator.Current;
				// Finished indexers are restored only if the player took part and the ChallengeID
				// is not already listed.
				if (idx.PlayerHasParticipated && FinishedChallengeIndexers.Find((ActiveChallengeIndexer o) => o.ChallengeID == idx.ChallengeID) == null)
				{
					if (idx.GetChallenge == null)
					{
						findChallenge(idx);
					}
					if (!DataMaster.I.Challenges.Contains(idx.GetChallenge))
					{
						continue;
					}
					FinishedChallengeIndexers.Add(idx);
					if (idx.IsActive() && idx.IsUnlocked())
					{
						DataMaster.I.SetChallengeActivity(true);
					}
				}
			}
		}
		// Lets the save hook write the lists back; before this, empty lists would overwrite the
		// saved ones.
		initialized = true;
		updateChallenges();
	}

	/// <summary>
	/// Subclass hook called by cloneChallenge before the indexer is marked special; empty here.
	/// </summary>
	protected virtual void fixNullElement(ActiveChallengeIndexer idxr)
	{
	}

	/// <summary>
	/// Regular indexers: cycle T with EnabledAtTime 1 day and ActiveDuration 2 hours gives start T
	/// + 864e9 and end start + 72e9 ticks.
	/// </summary>
	protected void setChallengeTicks(ActiveChallengeIndexer indexer)
	{
		if (indexer.IsSpecialChallenge)
		{
			indexer.GetChallenge.StartTime = indexer.specialStartTime;
			indexer.GetChallenge.EndTime = indexer.specialEndTime;
		}
		else
		{
			indexer.GetChallenge.StartTime = indexer.StartCycle + (long)ChallengeBlocks[indexer.BlockIDX].EnabledAtTime;
			indexer.GetChallenge.EndTime = indexer.GetChallenge.StartTime + (long)ChallengeBlocks[indexer.BlockIDX].ActiveDuration;
		}
		initialized = true;
	}

	/// <summary>
	/// Seeds Unity's shared generator from the current ticks plus the name hash, masked to a
	/// non-negative int, stores the resulting state on the indexer and restores the previous shared
	/// state so other random draws are unaffected.
	/// </summary>
	protected void initIndexerSeed(ActiveChallengeIndexer idx, Challenge chal)
	{
		UnityEngine.Random.State state = UnityEngine.Random.state;
		UnityEngine.Random.InitState((int)((DataMaster.UtcNow.Ticks + chal.Name.GetHashCode()) & 0x7FFFFFFF));
		idx.lastState = UnityEngine.Random.state;
		UnityEngine.Random.state = state;
		idx.SeedHasBeenInitialized = true;
	}

	/// <summary>
	/// Each indexer gets its own instance, so changes to it leave the block's challenge untouched;
	/// the type and id stored here are what findChallenge uses to re-link it after a load.
	/// </summary>
	protected virtual void updateChallengeCard(ActiveChallengeIndexer idx, Challenge chal)
	{
		Challenge challenge = UnityEngine.Object.Instantiate(chal);
		challenge.UnlockedAtLevel = chal.UnlocksAfterLevel;
		challenge.IsMultiplayer = true;
		initIndexerSeed(idx, challenge);
		idx.GetChallenge = challenge;
		idx.UnlocksAfterLevel = challenge.UnlocksAfterLevel;
		idx.ChallengeType = challenge.GetType().ToString();
		idx.ChallengeID = challenge._id;
	}

	protected void updatePlayerAttempts(ActiveChallengeIndexer idx)
	{
		int num = 0;
		// The index advances only when nothing was removed, since RemoveAt shifts later entries
		// down.
		while (num < idx.PlayerAttempts.Count)
		{
			if (idx.PlayerAttempts[num] < DataMaster.UtcNow.Ticks)
			{
				idx.PlayerAttempts.RemoveAt(num);
				continue;
			}
			num++;
		}
	}

	/// <summary>
	/// Adds nothing and returns null when the block has no unlocked challenge; the challenge's
	/// ticks are not recomputed here.
	/// </summary>
	protected ActiveChallengeIndexer addBlock(ChallengeBlock b, int blockIndex, long cycle)
	{
		ActiveChallengeIndexer aci = null;
		Challenge chal;
		if (b.FetchActiveIndexer(blockIndex, out aci, out chal))
		{
			aci.StartCycle = cycle;
			updateChallengeCard(aci, chal);
			ChallengeIndexers.Add(aci);
			if (aci.IsUnlocked() && aci.IsActive())
			{
				DataMaster.I.SetChallengeActivity(true);
			}
		}
		return aci;
	}

	/// <summary>
	/// First pass retires ended indexers, moving them to the finished list only if the player took
	/// part and the id is not already there; an ended indexer whose id is already finished stays in
	/// the active list.
	/// </summary>
	protected virtual void updateChallenges()
	{
		int num = 0;
		while (num < ChallengeIndexers.Count)
		{
			ActiveChallengeIndexer idx = ChallengeIndexers[num];
			updatePlayerAttempts(idx);
			if (idx.GetChallenge.EndTime < DataMaster.UtcNow.Ticks && FinishedChallengeIndexers.Find((ActiveChallengeIndexer o) => o.ChallengeID == idx.ChallengeID) == null)
			{
				if (idx.PlayerHasParticipated)
				{
					FinishedChallengeIndexers.Add(idx);
					DataMaster.I.SetChallengeActivity(true);
				}
				ChallengeIndexers.RemoveAt(num);
				DataMaster.I.CurrentPlayer.ActiveChallenges.Remove(idx);
			}
			else
			{
				num++;
			}
		}
		// Second pass gives each block without an indexer a new one, using its first challenge's
		// StartTime as the cycle, so every block needs at least one challenge.
		for (int i = 0; i < ChallengeBlocks.Count; i++)
		{
			if (!ChallengeIndexers.Exists((ActiveChallengeIndexer idx) => idx.BlockIDX == i))
			{
				addBlock(ChallengeBlocks[i], i, ChallengeBlocks[i].Challenges[0].StartTime);
			}
		}
	}

	/// <summary>
	/// Hands the live list objects to the player data, so later changes to them are what gets
	/// saved.
	/// </summary>
	private void onPlayerDataBeforeSave()
	{
		if (initialized)
		{
			DataMaster.I.CurrentPlayer.FinishedChallenges = FinishedChallengeIndexers;
			DataMaster.I.CurrentPlayer.ActiveChallenges = ChallengeIndexers;
		}
	}

	private void fetchChallenges()
	{
		DataMaster.I.TryGetChallenges(delegate
		{
			updateChallenges();
		});
	}

	/// <summary>
	/// A BlockIDX beyond the current blocks, or an id not found, leaves the challenge unset.
	/// </summary>
	private void findChallenge(ActiveChallengeIndexer indexer)
	{
		try
		{
			Challenge challenge = ChallengeBlocks[indexer.BlockIDX].FindChallengeByID(indexer.ChallengeID);
			if (!(challenge == null))
			{
				challenge.UnlockedAtLevel = challenge.UnlocksAfterLevel;
				indexer.GetChallenge = challenge;
				indexer.ChallengeType = challenge.GetType().ToString();
				indexer.ChallengeID = challenge._id;
			}
		}
		catch (ArgumentOutOfRangeException)
		{
		}
	}

	/// <summary>
	/// Subscribes once and finishes immediately; each call adds another handler, and every push
	/// notification triggers a fetch followed by updateChallenges.
	/// </summary>
	protected virtual IEnumerator updateEvents()
	{
		PushNotificationsManager.OnPushNotificationReceived += delegate(FirebaseMessage notification)
		{
			fetchChallenges();
		};
		yield break;
	}

	/// <summary>
	/// Builds one block per distinct concrete challenge type in order of first appearance, skipping
	/// null entries, sorts each block's challenges, then orders blocks by their first challenge's
	/// UnlocksAfterLevel, e.g. type A starting at 0 before type B starting at 5; saved BlockIDX
	/// values refer to this order.
	/// </summary>
	private void organizeChallengesToBlocks()
	{
		ChallengeBlocks.Clear();
		List<Type> list = new List<Type>();
		foreach (Challenge challenge in DataMaster.I.Challenges)
		{
			if ((bool)challenge)
			{
				Type type = challenge.GetType();
				if (!list.Contains(type))
				{
					list.Add(type);
				}
				challenge.UnlockedAtLevel = challenge.UnlocksAfterLevel;
			}
		}
		foreach (Type item2 in list)
		{
			ChallengeBlock challengeBlock = new ChallengeBlock();
			challengeBlock.Challenges = new List<Challenge>();
			foreach (Challenge challenge2 in DataMaster.I.Challenges)
			{
				if ((bool)challenge2 && challenge2.GetType() == item2)
				{
					challenge2.IsUnlocked = challenge2.UnlocksAfterLevel == 0 || DataMaster.I.IsLevelUnlocked(challenge2.UnlocksAfterLevel + 1);
					challengeBlock.Challenges.Add(challenge2);
				}
			}
			challengeBlock.Challenges.Sort();
			ChallengeBlocks.Add(challengeBlock);
		}
		ChallengeBlocks.Sort((ChallengeBlock x, ChallengeBlock y) => x.Challenges[0].UnlocksAfterLevel - y.Challenges[0].UnlocksAfterLevel);
	}

	/// <summary>
	/// Images are matched by ChallengeImageName; with no match Find returns a default entry, so the
	/// image becomes null and any existing custom description is kept.
	/// </summary>
	private void finishDeserialization()
	{
		foreach (ChallengeBlock challengeBlock in ChallengeBlocks)
		{
			foreach (Challenge challenge in challengeBlock.Challenges)
			{
				challenge.ChallengeImage = ChallengeImages.Find((ChallengeImage i) => i.Name == challenge.ChallengeImageName).Image;
				string customDescriptionTextID = ChallengeImages.Find((ChallengeImage i) => i.Name == challenge.ChallengeImageName).CustomDescriptionTextID;
				if (!string.IsNullOrEmpty(customDescriptionTextID))
				{
					challenge.ChallengeCustomDescription = customDescriptionTextID;
				}
			}
		}
	}
}
