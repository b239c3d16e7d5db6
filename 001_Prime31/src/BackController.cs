using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a BackOverrider that takes the back button while its own object is inactive, such as the
/// pause menu, which opens itself on back.
/// </summary>
public interface IBackOverriderDisabled
{
}

/// <summary>
/// The device back button (Escape). The valid overrider that sorts first takes it. Without one,
/// back leaves the current level for the one loaded before it: each level load registers a back
/// event, and back drops the newest and runs the one before. Loads started by a back event run
/// while IsInTransition is true, so they do not register again.
/// </summary>
public class BackController : MonoBehaviour
{
	public abstract class BackButtonEvent
	{
		/// <summary>
		/// Events with equal keys are one place in the history.
		/// </summary>
		public abstract object Key { get; }
		public abstract void Go();
	}

	public class BackButtonEventRace : BackButtonEvent
	{
		public abstract class RaceInfo
		{
			public abstract void Load();
		}

		public class RaceInfoStandard : RaceInfo
		{
			readonly NodeData node;

			public RaceInfoStandard(NodeData node)
			{
				this.node = node;
			}

			public override void Load()
			{
				Game.I.LoadLevel(node);
			}
		}

		public class RaceInfoChallenge : RaceInfo
		{
			readonly Challenge challenge;
			readonly Delegator.Action onLoad;

			public RaceInfoChallenge(Challenge challenge, Delegator.Action onLoad)
			{
				this.challenge = challenge;
				this.onLoad = onLoad;
			}

			public override void Load()
			{
				Game.I.LoadChallenge(challenge, onLoad);
			}
		}

		readonly object key;
		readonly RaceInfo info;

		/// <summary>
		/// A campaign level, keyed by its level number (0 or below is the map).
		/// </summary>
		public BackButtonEventRace(int levelNumber, RaceInfo info)
		{
			key = levelNumber;
			this.info = info;
		}

		public BackButtonEventRace(Challenge challenge, RaceInfo info)
		{
			key = challenge;
			this.info = info;
		}

		public override object Key { get { return key; } }

		public override void Go()
		{
			info.Load();
		}
	}

	static readonly List<BackOverrider> overriders = new List<BackOverrider>();
	static readonly List<BackButtonEvent> history = new List<BackButtonEvent>();

	public static bool IsInTransition { get; private set; }

	/// <summary>
	/// Setting registers an overrider; reading gives the one that would take the back button now,
	/// or null.
	/// </summary>
	public static BackOverrider Controller
	{
		get
		{
			var valid = overriders.FindAll(o => o && (o.gameObject.activeInHierarchy || o is IBackOverriderDisabled) && o.Allowed() && o.IsValid());
			// Among equal ones the last registered, the one opened last and so on top, takes it.
			BackOverrider top = null;
			foreach (BackOverrider v in valid)
				if (!top || v.CompareTo(top) <= 0)
					top = v;
			return top;
		}
		set
		{
			if (value && !overriders.Contains(value))
				overriders.Add(value);
		}
	}

	public static void RemoveBackOverrider(BackOverrider overrider)
	{
		overriders.Remove(overrider);
	}

	/// <summary>
	/// Reaching a place that is already in the history goes back to it: the places after it are
	/// dropped, so retrying a race or returning to the map does not grow the history.
	/// </summary>
	public static void RegisterBackEvent(BackButtonEvent backEvent)
	{
		int index = history.FindIndex(e => Equals(e.Key, backEvent.Key));
		if (index >= 0)
			history.RemoveRange(index, history.Count - index);
		history.Add(backEvent);
	}

	/// <summary>
	/// What the back button does; false when nothing took it.
	/// </summary>
	public static bool GoBack()
	{
		BackOverrider overrider = Controller;
		if (overrider)
		{
			overrider.OnGoBack();
			return true;
		}

		if (history.Count < 2)
			return false;

		history.RemoveAt(history.Count - 1);
		IsInTransition = true;
		try
		{
			history[history.Count - 1].Go();
		}
		finally
		{
			IsInTransition = false;
		}
		return true;
	}

	/// <summary>
	/// Overriders that take back while inactive, such as the pause menu, never enable to register themselves.
	/// </summary>
	void Start()
	{
		foreach (GameObject root in gameObject.scene.GetRootGameObjects())
			foreach (BackOverrider o in root.GetComponentsInChildren<BackOverrider>(true))
				if (o is IBackOverriderDisabled)
					Controller = o;
	}

	void Update()
	{
		if (Input.GetKeyDown("escape"))
			GoBack();
	}
}
