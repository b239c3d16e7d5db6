/// <summary>
/// The flow of the game, in the order the scripts compare it: the map states come before the
/// level states, so "state &lt; GameLoad" means no level is loaded and "state &gt;= GameOver" means
/// the level has ended. The upper-case and other names after the list are the spellings that
/// some scripts use for the same states.
/// </summary>
public enum GameStates
{
	Init,           // the map scene has just started (MapScroller)
	MainLoad,       // the map is being loaded (Game.LoadLevel with level 0)
	MainMenu,       // the map is shown (Game.LoadingDone)
	Garage,
	GameLoad,       // a level scene has started, before the race (SceneBase)
	GameLevel,      // the race runs
	GameOver,
	GameOverResult, // the result screen

	STARTSCREEN = Init,
	MAPSCREEN = MainMenu,
	Map = MainMenu,
	GARAGE = Garage,
	START = GameLoad,
	RACING = GameLevel,
	Race = GameLevel,
	Playing = GameLevel,
	GAMEOVER = GameOver,
	GameEnd = GameOver,
	Ending = GameOver,
	RESULT = GameOverResult,
}
