using System;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game messages ("Shift up!", "Halfway there", a distance, ...) shown one at a time in
/// MessageText. A new message waits behind those of equal or higher priority and goes before lower
/// ones; each shows for its duration, and OnMessageStop then tells its ID.
/// </summary>
public class MessageSystem : MonoBehaviour
{
	public static MessageSystem I;

	/// <summary>
	/// Gets the ID of a message that left the screen: its translation ID, or its text for a
	/// NewMessage.
	/// </summary>
	public static event Action<string> OnMessageStop;

	[Serializable]
	public class Message
	{
		public string TextID;
		public int Priority = 10;
		public float Duration = 1.5f;
	}

	class QueuedMessage
	{
		public string ID;
		public string Text;
		public int Priority;
		public float Duration;
	}

	public Text MessageText;
	public Message GenericTimeOutMessage = new Message { TextID = "MSG_TIME_OUT", Priority = 50, Duration = 2f };
	public int DefaultPriority = 10;
	public float DefaultDuration = 1.5f;
	[Tooltip("Chains of at least this many pieces get a streak message.")]
	public int StreakMinCount = 6;

	readonly List<QueuedMessage> queue = new List<QueuedMessage>();
	QueuedMessage current;
	float timeLeft;

	void Awake()
	{
		I = this;
	}

	void Update()
	{
		if (current == null)
			return;

		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f)
		{
			stopCurrent();
			showNext();
		}
	}

	/// <summary>
	/// Shows text as it is.
	/// </summary>
	public void NewMessage(string text, int priority, float duration)
	{
		enqueue(text, text, priority, duration);
	}

	public void DisplayMessage(Message message, string sound = null, float soundDelay = 0f)
	{
		if (!string.IsNullOrEmpty(sound))
			MasterAudio.PlaySound(sound, 1f, null, soundDelay);

		enqueue(message.TextID, Translation.Translate(message.TextID), message.Priority, message.Duration);
	}

	public bool IsMessagesQueued()
	{
		return current != null || queue.Count > 0;
	}

	/// <summary>
	/// Drops every message; the one on screen ends as if its time were up.
	/// </summary>
	public void Clear()
	{
		queue.Clear();
		stopCurrent();
	}

	public void ShowRaceFinish() { show("MSG_RACE_FINISH"); }
	public void ShowRaceHalfwayMessage() { show("MSG_RACE_HALFWAY"); }
	public void ShowRaceAlmostOverMessage() { show("MSG_RACE_ALMOST_OVER"); }
	public void ShowShiftUp() { show("MSG_SHIFT_UP"); }
	public void ShowShiftDown() { show("MSG_SHIFT_DOWN"); }
	public void ShowTopGear() { show("MSG_TOP_GEAR"); }
	public void ShowRoadBlocked() { show("MSG_ROAD_BLOCKED"); }
	public void ShowRivalOvertake() { show("MSG_RIVAL_OVERTAKE"); }
	public void ShowCoinPickedFromWorldMessage() { show("MSG_COIN_PICKED"); }
	public void ShowDeadlock() { show("MSG_DEADLOCK"); }
	public void ShowHazardCleared() { show("MSG_HAZARD_CLEARED"); }
	public void ShowPersonal() { show("MSG_PERSONAL_RECORD"); }
	public void BoatLevelBailing() { show("MSG_BOAT_BAILING"); }
	public void BoatLevelFinished() { show("MSG_BOAT_FINISHED"); }
	public void WaterLvlWarning() { show("MSG_WATER_LEVEL_WARNING"); }

	public void ShowStreakNotification(int selectedCount)
	{
		if (selectedCount >= StreakMinCount)
			show("MSG_STREAK{0}", selectedCount);
	}

	public void ShowBonusSpawnMessage(int cubeTypeIndex) { show("MSG_BONUS_SPAWN_" + cubeTypeIndex); }
	public void ShowBonusPickupMessage(int bonusMessageIndex) { show("MSG_BONUS_PICKUP_" + bonusMessageIndex); }
	public void ShowMedal(int medalIndex) { show("MSG_MEDAL_" + medalIndex); }
	public void TimeRemainingWarning(float seconds) { show("MSG_TIME_REMAINING{0}", seconds); }

	/// <summary>
	/// messageID is the trick's own translation ID.
	/// </summary>
	public void ShowDirtyTrickMessage(string messageID) { show(messageID); }

	/// <summary>
	/// The trick's message followed by what was given, e.g. "Hot potato +3".
	/// </summary>
	public void ShowRewardTrickMessage(string messageID, string valueText)
	{
		enqueue(messageID, Translation.Translate(messageID) + " " + valueText, DefaultPriority, DefaultDuration);
	}

	void show(string textID, object argument = null)
	{
		enqueue(textID, string.Format(Translation.Translate(textID), argument), DefaultPriority, DefaultDuration);
	}

	void enqueue(string id, string text, int priority, float duration)
	{
		var message = new QueuedMessage { ID = id, Text = text, Priority = priority, Duration = duration };
		int index = queue.FindIndex(q => q.Priority < priority);
		queue.Insert(index < 0 ? queue.Count : index, message);

		if (current == null)
			showNext();
	}

	void showNext()
	{
		if (queue.Count == 0)
			return;

		current = queue[0];
		queue.RemoveAt(0);
		timeLeft = current.Duration;
		if (MessageText)
			MessageText.text = current.Text;
	}

	void stopCurrent()
	{
		if (current == null)
			return;

		string id = current.ID;
		current = null;
		if (MessageText)
			MessageText.text = string.Empty;
		if (OnMessageStop != null)
			OnMessageStop(id);
	}
}
