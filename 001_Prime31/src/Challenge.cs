/*
 * Defines the base asset for a timed challenge: its schedule, unlock level, costs, rewards and a
 * highscore list that level-specific nested subclasses attach to a scene and a mission time.
 * Highscores reach Names through a Connection request whose reply is parsed as the type from
 * GetScoreType(). A player's reward is found by ranking a sorted copy of Names and then walking
 * Rewards by Position. Equality and hashing use only _id. GetCopy clones the public fields through
 * JsonUtility and rebuilds the property-held highscores separately.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base object for all challenges
/// </summary>
[Serializable]
public abstract class Challenge : ScriptableObject, IComparable<Challenge>
{
	/// <summary>
	/// Filled in by the constructor with the runtime type's name; GetCopy passes it to Type.GetType
	/// to recreate the same concrete subclass.
	/// </summary>
	[Header("Auto-magic")]
	public string OBJECT_TYPE;

	[Header("Challenge Data")]
	public string _id = "Le Uniquei ID";
	public string Name = "Undefined Challenge";
	public string Description = "Undefined Description";
	public string CustomImageURI = string.Empty;
	public int UnlocksAfterLevel = 0;
	public long StartTime = 0;
	public long EndTime = 0;

	public Sprite ChallengeImage;
	public string ChallengeImageName;
	public string ChallengeCustomDescription;
	public string RunningDescription; 
	[Header("Cooldowns... 0 == infinite")]
	public int FuelCost = 3;
	[Header("In minutes")]
	public int AttemptCooldown = 60;
	public int AttemptLimit = 0;

	[Header("Used when creating singleplayer scores.")]
	public int OpponentCount = 15;
	[Range(1, 600)]
	[Header("Minutos")]
	public int AIUpdateInterval = 5;
	public float CumulativeScorePerAttempt = 0.025f;

	[Header("Best score reward")]
	public Reward BestScore;

	[Header("Rewards")]
	public Reward[] Rewards;

	public Vector2[] TierMinMaxScores;

	public Challenge()
	{
		OBJECT_TYPE = GetType().ToString();
	}

	public abstract int MissionTime { get; }

	public ChallengeManager.ActiveChallengeIndexer OwnerChallengeIndexer { get; set; }

	public bool IsMultiplayer { get; set; }

	public List<Highscore> Names { get; set; }

	public Highscore ChallengerID { get; set; }

	public string SelectedVehicleID { get; set; }

	public bool IsUnlocked { get; set; }

	public int UnlockedAtLevel { get; set; }

	public abstract LevelScenes GetLevelType();

	public abstract Type GetLevelSubType();

	public abstract Type GetScoreType();

	/// <summary>
	/// Creates a copy of the challenge.
	/// </summary>
	public Challenge GetCopy()
	{
		string json = JsonUtility.ToJson(this, true);
		// CreateInstance needs the concrete subclass, because Challenge itself is abstract.
		var challenge = (Challenge)ScriptableObject.CreateInstance(Type.GetType(this.OBJECT_TYPE));

		//Load the variables stored in the json string.
		JsonUtility.FromJsonOverwrite(json, challenge);

		// Names and ChallengerID are properties, which JsonUtility does not write, so the
		// highscores are copied through their own JSON round trip into new objects.
		json = Helpers.ArrayToJSON(this.Names.ToArray());
		var highscores = Helpers.JSONToArray<HighscoreBase>(json);

		challenge.Names = new List<Highscore>();

		for (int i = 0; i < highscores.Length; i++)
		{
			challenge.Names.Add((Highscore)highscores[i]);
		}

		// Points ChallengerID at the matching entry in the copied list, found by PlayerID, rather
		// than at the source's entry; List.Find gives null when no entry matches.
		challenge.ChallengerID = challenge.Names.Find(s => s.PlayerID == ChallengerID.PlayerID);

		return challenge;
	}

	private Action<Challenge> onGotHighscores;
	private Action<Challenge> onGotScalps;

	/// <summary>
	/// Returns a shallow copy so that callers which sort it, such as GetPlayerIndexByID, leave the
	/// order of Names unchanged.
	/// </summary>
	public List<Highscore> GetHighscores()
	{
		return new List<Highscore>(Names);
	}

	public Highscore GetBestScore()
	{
		return Helpers.MaxElement(Names, s => s.Score);
	}

	/// <summary>
	/// Sums length, length-1, and so on, over index rows. For example, index 3 with length 14 gives
	/// 14+13+12 = 39.
	/// </summary>
	public int GetScoreRowIndex(int index, int length)
	{
		int sum = 0;

		for (int i = 0; i < index; i++)
		{
			sum += (length - i);
		}

		return sum;
	}

	/// <summary>
	/// Maps a challenger/target pair to a flat index, with both coordinates clamped. With
	/// OpponentCount 15, challenger 2 and target 10: scoreCount=14, dY=12, dX=10, lY=2, lX=4, row
	/// offset 14+13=27, result 31.
	/// </summary>
	public int GetScoreArrayIndex(int challenger, int target)
	{
		int scoreCount = OpponentCount - 1;

		int dY = scoreCount - challenger;
		int dX = target;

		int lY = Mathf.Clamp(challenger, 0, dX);
		int lX = Mathf.Clamp(scoreCount - target, 0, dY);

		int index = GetScoreRowIndex(lY, scoreCount) + lX;

		return index;
	}


	/// <summary>
	/// Both bounds are exclusive, and StartTime/EndTime are compared against DateTime ticks.
	/// </summary>
	public bool IsActive()
	{
		var now = DataMaster.UtcNow;

		return now.Ticks > this.StartTime && DataMaster.UtcNow.Ticks < EndTime;
	}

	/// <summary>
	/// Ordering: the same _id is equal, then unlocked challenges come first, then lower
	/// UnlockedAtLevel, then earlier StartTime.
	/// </summary>
	public int CompareTo(Challenge other)
	{
		if (other._id == _id)
			return 0;
		if (IsUnlocked && !other.IsUnlocked)
			return -1;
		if (!IsUnlocked && other.IsUnlocked)
			return 1;
		if (UnlockedAtLevel != other.UnlockedAtLevel)
			return UnlockedAtLevel.CompareTo(other.UnlockedAtLevel);
		return StartTime.CompareTo(other.StartTime);
	}

	//Comparison operators.
	public static bool operator ==(Challenge a, Challenge b)
	{
		// ReferenceEquals is used so these checks don't recurse back into this operator.
		if (ReferenceEquals(a,b))
		{
			return true;
		}

		if (ReferenceEquals(a, null) || ReferenceEquals(b,null))
		{
			return false;
		}
		return a._id == b._id;
	}

	//In case the != operator is invoked, we'll just invert the == comparison of the same parameter types (this, other).
	public static bool operator !=(Challenge a, Challenge b)
	{
		return !(a == b);
	}

	/// <summary>
	/// Lets code write if (challenge) as a null test.
	/// </summary>
	public static implicit operator bool(Challenge c)
	{
		return c != null;
	}

	/// <summary>
	/// Matches the == operator by comparing only _id, and GetHashCode hashes the same field so
	/// hashed collections agree with Equals.
	/// </summary>
	public override bool Equals(object other)
	{
		var o = other as Challenge;

		return o != null && this._id == o._id;
	}

	public override int GetHashCode()
	{
		return _id.GetHashCode();
	}

	/// <summary>
	/// Returns null when the player has no entry in the highscores, or when no reward Position lies
	/// beyond the player's rank.
	/// </summary>
	public Reward GetRewardByID(string playerID)
	{
		Reward reward = null;

		int pIndex = GetPlayerIndexByID(playerID);

		if (pIndex < 0)
		{
			Debug.LogError("Couldn't find player index. @ " + _id);
			return reward;
		}

		int rIndex = GetRewardIndexByPlayerIndex(pIndex);

		if (0 <= rIndex)
		{
			reward = Rewards[GetRewardIndexByPlayerIndex(pIndex)];
		}

		return reward;
	}

	/// <summary>
	/// Sorting uses Highscore's own comparison, and the result is the player's zero-based rank in
	/// that order, or -1 when absent.
	/// </summary>
	public int GetPlayerIndexByID(string playerID)
	{

		List<Highscore> highscores = GetHighscores();
		highscores.Sort();

		return highscores.FindIndex(o => o.PlayerID == playerID);

	}

	/// <summary>
	/// Returns the first reward whose Position exceeds the zero-based rank. For Positions 1, 3, 10:
	/// rank 0 gives 0, rank 2 gives 1, and rank 10 gives -1.
	/// </summary>
	public int GetRewardIndexByPlayerIndex(int pIndex)
	{
		int rIndex = 0;
		foreach (var r in Rewards)
		{
			if (r.Position > pIndex)
				return rIndex;
			++rIndex;
		}

		return -1;
	}

	/// <summary>
	/// Starts at 2 and subtracts one for each leading reward whose Position is at most position,
	/// stopping at the first larger one. For Positions 1, 3, 10, position 3 gives 0.
	/// </summary>
	public int GetStarCount(int position)
	{
		int stars = 2;

		foreach (var r in Rewards)
		{
			if (r.Position <= position)
			{
				--stars;
				continue;
			}
			break;
		}

		return stars;
	}

	/// <summary>
	/// Updates the internal list of highscores.
	/// </summary>
	public void TryGetHighscoresMultiplayer(Action<Challenge> _onGotHighscores = null)
	{
		// Each call replaces the stored callback; it runs only after a successful reply in
		// onGotScoreMultiplayer.
		onGotHighscores = _onGotHighscores;

		if (Names != null)
			Names.Clear();
		else
			Names = new List<Highscore>();

		Connection.I.AskChallengeHighScores(_id, 60, onGotScoreMultiplayer);
	}

	public void UpdateResult(ChallengeResultData resData, Action<Challenge> onResultSaved = null)
	{
		WWWForm postData = new WWWForm();

		postData.AddField("ChallengeID", _id);
		// The invariant culture keeps the decimal separator as '.' whatever the device locale is.
		postData.AddField("Score", resData.Score.ToString(System.Globalization.CultureInfo.InvariantCulture));
		postData.AddField("CarID", DataMaster.I.CurrentPlayer.SelectedCarID);
		postData.AddField("Performance", DataMaster.I.GetCarPerformance());

		// The callback runs whatever the success flag s is.
		Connection.I.PostResult(postData, delegate (bool s, string r)
		{
			if (onResultSaved != null)
				onResultSaved(this);

		});
	}

	private void onGotScoreMultiplayer(bool success, string json)
	{
		if (success)
		{
			Debug.Log(json);

			// Entries are built as the concrete score type from GetScoreType() and then cast to
			// Highscore.
			object[] highscores = Helpers.JSONToArray(json, GetScoreType());

			// Each reply replaces the list, so that overlapping requests don't list a player twice.
			Names.Clear();
			Names.AddRange(Array.ConvertAll(highscores, element => (Highscore)element));

			if (onGotHighscores != null)
				onGotHighscores(this);

		}
		else
		{
			// On failure, Names stays as emptied by TryGetHighscoresMultiplayer, and the callback
			// is not run.
			Debug.LogError("Failed to retrieve scores " + _id + " " + GetType() + " " + json);
		}
	}

	/// <summary>
	/// Position is the rank threshold read by GetRewardIndexByPlayerIndex and GetStarCount.
	/// </summary>
	[Serializable]
	public class Reward
	{
		public RewardData[] Types;
		public int Position = 1;

		public Reward()
		{
			Position = 1;
		}

		public Reward(int p, RewardData[] types)
		{
			Position = p;
			Types = types;
		}

		public static implicit operator bool(Reward r)
		{
			return r != null;
		}

		/// <summary>
		/// Concatenates each RewardData's text, for example " FUEL:3  GOLD:5 ".
		/// </summary>
		public override string ToString()
		{
			if (Types == null || Types.Length == 0)
				return "NULL REWARD";

			string s = String.Empty;

			for (int i = 0; i < Types.Length; i++)
			{
				s += Types[i].ToString();
			}

			return s;
		}
	}

	[Serializable]
	public class RewardData
	{
		public RewardType Type = RewardType.FUEL;
		public int Amount = 3;

		public RewardData()
		{
			Type = RewardType.FUEL;
			Amount = 3;
		}

		public RewardData(RewardType t, int amt)
		{
			Type = t;
			Amount = amt;
		}

		public override string ToString()
		{
			if (this == null)
				return "null reward";

			return string.Format(" {0}:{1} ", Type, Amount);
		}
	}

	[Serializable, HighScoreList(typeof(Dunsfold))]
	public abstract class Dunsfold : Challenge
	{
		[Header("Dunsfold Level data")]
		public DunsfoldLevelData BurnoutLevelData;

		public string[] AllowedCars = new string[] { "ALL" };

		protected Dunsfold()
		{
		}

		public override LevelScenes GetLevelType()
		{
			return LevelScenes.DunsfoldLevel;
		}

		public override int MissionTime {
			get {
				// Rounds FailureTime up to whole seconds, so 42.1 gives 43.
				return Mathf.CeilToInt(BurnoutLevelData.FailureTime);
			}
		}

		/// <summary>
		/// Sets SelectedVehicleID as a side effect. A null or empty list, or an "ALL" entry reached
		/// before a match, accepts any id. Otherwise it falls back to the first listed car and
		/// returns false.
		/// </summary>
		public bool IsCarAllowed(string id)
		{
			if (AllowedCars == null || AllowedCars.Length == 0)
			{
				SelectedVehicleID = id;
				return true;
			}

			for (int i = 0; i < AllowedCars.Length; i++)
			{
				if (AllowedCars[i] == "ALL")
				{
					SelectedVehicleID = id;
					return true;
				}
				else if (AllowedCars[i] == id)
				{
					SelectedVehicleID = id;
					return true;
				}
			}

			SelectedVehicleID = AllowedCars[0];
			return false;
		}

	}

	[Serializable, HighScoreList(typeof(Boat))]
	public abstract class Boat : Challenge
	{
		[Header("Tyoboata Level data")]
		public BoatLevelData BoatLevelData;

		protected Boat()
		{
		}

		/// <summary>
		/// The scene is fixed per subclass, while MissionTime comes straight from BoatLevelData.
		/// </summary>
		public override LevelScenes GetLevelType()
		{
			return LevelScenes.BoatLevel;
		}

		public override int MissionTime {
			get {
				return BoatLevelData.MissionTime;
			}
		}
	}

	[Serializable, HighScoreList(typeof(Robin))]
	public abstract class Robin : Challenge
	{
		[Header("Robin Level data")]
		public RobinLevelData RobinLevelData;

		protected Robin()
		{
		}

		public override LevelScenes GetLevelType()
		{
			return LevelScenes.RobinLevel;
		}

		/// <summary>
		/// The value is taken as stored, with no rounding, unlike the Dunsfold and TrackTor
		/// overrides.
		/// </summary>
		public override int MissionTime {
			get {
				return RobinLevelData.MissionTime;
			}
		}
	}


	[Serializable, HighScoreList(typeof(TrackTor))]
	public abstract class TrackTor : Challenge
	{
		[Header("TrackTor Level data")]
		public TrackTorLevelData TrackTorLevelDatam;

		protected TrackTor()
		{
		}

		public override LevelScenes GetLevelType()
		{
			return LevelScenes.TrakTorLevel;
		}

		public override int MissionTime {
			get {
				// CeilToInt rounds the level data's MissionTime up to a whole number.
				return Mathf.CeilToInt(TrackTorLevelDatam.MissionTime);
			}
		}
	}

}
