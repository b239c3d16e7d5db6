using UnityEngine;

/// <summary>
/// Moments of a level at which a story can be told.
/// </summary>
public enum StoryEvents
{
	BeforeStart,
	PreRace
}

/// <summary>
/// Shows the story panel set for an event of a level, once per player (TutorialManager asks at PreRace and
/// Before_Start).
/// </summary>
public class StoryLauncher : MonoBehaviour
{
	public static StoryLauncher I;

	public Transform StoryParent; // where the panels go, this object when empty
	public Story[] Stories;

	[System.Serializable]
	public class Story
	{
		public StoryEvents StoryEvent;
		public int Level;
		public GameObject Prefab;
	}

	void Awake()
	{
		if (I == null) I = this;
	}

	/// <summary>
	/// False when the level has no story for this event or it was already told.
	/// </summary>
	public bool LaunchStory(StoryEvents storyEvent, int level)
	{
		if (Stories == null)
			return false;

		foreach (Story s in Stories)
		{
			if (s.StoryEvent != storyEvent || s.Level != level || s.Prefab == null)
				continue;

			string key = "Story_" + storyEvent + "_" + level;
			if (PlayerPrefs.GetInt(key, 0) != 0)
				return false;
			PlayerPrefs.SetInt(key, 1);

			GameObject o = Instantiate(s.Prefab, StoryParent != null ? StoryParent : transform, false);
			o.SetActive(true);
			return true;
		}

		return false;
	}
}
