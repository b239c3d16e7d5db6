using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// A sound that a scene asks for through its queue; "[None]" marks a slot left empty.
/// </summary>
[Serializable]
public class SoundQueueItem
{
	[SoundGroup] public string SoundName = "[None]";
	[Header("The highest priority asked for in a frame is the one played")]
	public int Priority;
}

/// <summary>
/// RaceScene's inspector slot for sounds by orb pick count; nothing reads it.
/// </summary>
[Serializable]
public class SoundOrbPickCount
{
}

/// <summary>
/// Gathers the sounds asked for during a frame, so one pick does not stack a dozen of them: the
/// scene plays only the one with the highest priority in its LateUpdate.
/// </summary>
public class SoundPriorityQueue : MonoBehaviour
{
	readonly List<SoundQueueItem> queue = new List<SoundQueueItem>();

	public void Add(SoundQueueItem s)
	{
		if (s != null && !string.IsNullOrEmpty(s.SoundName) && s.SoundName != "[None]")
			queue.Add(s);
	}

	/// <summary>
	/// Plays the highest of the sounds asked for since the last call (the first of equals) and
	/// empties the queue; false when nothing was asked for.
	/// </summary>
	public bool PlayHighestPriority()
	{
		if (queue.Count == 0)
			return false;

		SoundQueueItem best = queue[0];
		for (int i = 1; i < queue.Count; i++)
		{
			if (queue[i].Priority > best.Priority)
				best = queue[i];
		}
		queue.Clear();
		MasterAudio.PlaySound(best.SoundName);
		return true;
	}
}
