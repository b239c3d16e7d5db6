/*
 * Challenge score entries that rank against each other and record their own runtime type name, so
 * a stored entry can be mapped back to its class. Highscore resolves display names and orders
 * entries by score. Nested per-mode classes turn a stored score into display text, returning a
 * dash for scores of zero or below.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class HighscoreBase : IJSONSubClass
{
	public string OBJECT_TYPE;

	public HighscoreBase()
	{
		// Full runtime type name, with + between nested names, read back by ObjectTypeToType
		// through Type.GetType.
		OBJECT_TYPE = GetType().ToString();
	}

	public Type ObjectTypeToType() { return Type.GetType(OBJECT_TYPE); }
}

[System.Serializable]
public abstract class Highscore : HighscoreBase, IComparable<Highscore>
{
	/// <summary>
	/// The PlayerID that marks the local player's entry.
	/// </summary>
	public static string LocalPlayerID = "PLAYER";


	public string PlayerID = string.Empty;
	public string PlayerName = string.Empty;
	/// <summary>
	/// -1 means no score yet; every formatter shows NOSCORE for values at or below zero.
	/// </summary>
	public float Score = -1;
	public int AIAttempts = 0;

	public const string SOLO_NAME = "ID_PLAYER_DISPLAY_NAME";

	public string GetPlayerName
	{
		get
		{
			if (PlayerID == LocalPlayerID)
			{
				if (Connection.I.IsSigned())
				{
					return Connection.I.DisplayName;
				}
				else
				{
					return Translation.Translate(SOLO_NAME);
				}
			}
			else
			{
				return PlayerName;
			}
		}
	}

	public const string NOSCORE = "-";
	public abstract string GetScoreText();
	public abstract string GetScoreText(float value);

	public const string SET_RESULT = "CHALLENGE_SET_RESULT";

	public Highscore ShallowCopy()
	{
		// MemberwiseClone copies fields, so reference fields are shared with the source entry.
		var highscore = (Highscore)this.MemberwiseClone();

		return highscore;
	}

	public virtual int CompareTo(Highscore other)
	{
		// The same player compares equal regardless of score. Otherwise the score comparison is
		// negated so higher scores sort first: 120 against 80 gives -1. Equal scores fall back to
		// PlayerID.
		if (PlayerID == other.PlayerID) return 0;

		var compareScore = -Score.CompareTo(other.Score);
		if (compareScore != 0)
			return compareScore;

		return PlayerID.CompareTo(other.PlayerID);
	}

	public interface IPerformance
	{
		int GetPerformance();
	}

	public abstract class Dunsfold : Highscore, IPerformance
	{
		public int Performance;
		public string CarID;

		protected Dunsfold() { }

		[Serializable]
		public class Burnout : Dunsfold
		{
			public const string TIME_FORMAT = "{0}:{1}.{2}";

			public Burnout() { }
			public Burnout(string name, float score, int performance, string carID)
			{
				PlayerName = name;
				Score = score;
				Performance = performance;
				CarID = carID;
			}

			public override string GetScoreText()
			{
				if (Score <= 0)
				{
					return NOSCORE;
				}

				var challenge = DataMaster.I.SelectedChallenge as ChalDunsBurnout;
				// Shows the time left, FailureTime minus Score, as m:ss.cc: FailureTime 60 and
				// Score 45.5 give 14.5 s, shown as 0:14.50. Needs the selected challenge to be a
				// ChalDunsBurnout, since the as cast gives null otherwise.
				var time = TimeSpan.FromSeconds(challenge.BurnoutLevelData.FailureTime - Score);

				return string.Format(TIME_FORMAT, Mathf.FloorToInt((float)time.TotalMinutes), time.Seconds.ToString("D2"), (time.Milliseconds / 10).ToString("D2"));
			}

			public override string GetScoreText(float value)
			{
				if (value <= 0)
				{
					return NOSCORE;
				}

				var challenge = DataMaster.I.SelectedChallenge as ChalDunsBurnout;
				var time = TimeSpan.FromSeconds(challenge.BurnoutLevelData.FailureTime - value);

				return string.Format(TIME_FORMAT, Mathf.FloorToInt((float)time.TotalMinutes), time.Seconds.ToString("D2"), (time.Milliseconds / 10).ToString("D2"));
			}
		}

		[Serializable]
		public class BurnoutTimed : Dunsfold
		{
			public BurnoutTimed() { }

			public override string GetScoreText()
			{
				if (Score <= 0)
				{
					return NOSCORE;
				}

				// Rounds to a whole number with at least two digits: 7.6 shows as 08.
				return Score.ToString("00");
			}
			public override string GetScoreText(float value)
			{
				if (value <= 0)
				{
					return NOSCORE;
				}

				return value.ToString("00");
			}
		}

		public int GetPerformance() { return Performance; }
	}

	[Serializable]
	public abstract class Boat : Highscore
	{
		protected Boat() { }

		[Serializable]
		public class Distance : Boat
		{
			public Distance() { }

			public Distance(string name, float score)
			{
				PlayerName = name;
				Score = score;
			}

			public override string GetScoreText()
			{
				if (Score <= 0)
				{
					return NOSCORE;
				}

				// The m is copied literally: 12.34 shows as 12.3m.
				return Score.ToString("0.0m");
			}

			public override string GetScoreText(float value)
			{
				if (value <= 0)
				{
					return NOSCORE;
				}

				return value.ToString("0.0m");
			}
		}
	}

	[Serializable]
	public abstract class Robin : Highscore
	{
		protected Robin() { }

		[Serializable]
		public class Timed : Robin
		{
			public Timed() { }

			public override string GetScoreText()
			{
				if (Score <= 0)
				{
					return NOSCORE;
				}

				return Score.ToString("0.0m");
			}

			public override string GetScoreText(float value)
			{
				if (value <= 0)
				{
					return NOSCORE;
				}

				return value.ToString("0.0m");
			}
		}
	}

	[Serializable]
	public abstract class TrakTor : Highscore
	{
		protected TrakTor() { }

		[Serializable]
		public class Timed : TrakTor
		{
			public const string TIME_FORMAT = "{0}.{1}";
			public Timed() { }

			public override string GetScoreText()
			{
				if (Score <= 0)
				{
					return NOSCORE;
				}

				var challenge = DataMaster.I.SelectedChallenge as ChalTrackTorTimed;
				// Time left, MissionTime minus Score, is shown as seconds and hundredths without
				// minutes: MissionTime 45 and Score 12.25 give 32.75. Needs a ChalTrackTorTimed as
				// the selected challenge.
				var time = TimeSpan.FromSeconds(challenge.TrackTorLevelDatam.MissionTime - Score);

				return string.Format(TIME_FORMAT, time.Seconds.ToString("D2"), (time.Milliseconds / 10).ToString("D2"));
			}

			public override string GetScoreText(float value)
			{
				if (value <= 0)
				{
					return NOSCORE;
				}

				var challenge = DataMaster.I.SelectedChallenge as ChalTrackTorTimed;
				var time = TimeSpan.FromSeconds(challenge.TrackTorLevelDatam.MissionTime - value);

				return string.Format(TIME_FORMAT, time.Seconds.ToString("D2"), (time.Milliseconds / 10).ToString("D2"));
			}
		}
	}

}
