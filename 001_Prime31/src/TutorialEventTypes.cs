/// <summary>
/// The game events a tutorial step waits for (TutorialStep.TutorialEvent). Any matches every event.
/// </summary>
public enum TutorialEventTypes
{
	Any,
	PreRace,
	Before_Start,
	After_Start,
	Pick,
	After_1st_Pick,
	After_2nd_Pick,
	After_Gear_Drop,
	After_Special_Drop,
	Post_Race,
	Return_To_Map
}

/// <summary>
/// One-time tutorial events, each a bit of PlayerData.TutorialEvents (so fewer than 32) and the index of
/// its message in TutorialData.SpecialMessages.
/// </summary>
public enum TutorialEvent
{
	PickedCoin,
	TopGearModeReached,
	LessBlockers,
	TrackTorTutorial,
	TrackTorUnlockShown,
	ChallengeBrowser
}

/// <summary>
/// A text bubble blocks the game until closed; a hint prompt only points; a message is a text bubble that
/// does not block and hides when tapped (TutorialPanel).
/// </summary>
public enum TutorialMessageTypes
{
	TextBubble,
	HintPrompt,
	Message
}
