/// <summary>
/// How the current level was started. The game sets only STANDARD (a campaign node, Game.LoadLevel)
/// and CHALLENGE (Game.LoadChallenge); the scripts name the campaign mode under several spellings,
/// which all point at STANDARD.
/// </summary>
public enum GAMEMODE
{
	STANDARD,
	CHALLENGE,
	TELL_IT_TO_FIND_ONESELF, // asks a mode asset to work out the mode from its scene (GM.Setup)

	CAMPAIGN = STANDARD,
	SOLO = STANDARD,
	ARCADE = STANDARD,
	NEWGAME = STANDARD,
	DAILIES = STANDARD,
}
