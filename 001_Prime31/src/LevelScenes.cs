/// <summary>
/// The game's scenes. SceneName gives the scene to load (DataMaster.LoadLevelScene); FileName gives
/// the level data file under Resources/LevelData/&lt;campaign&gt;/ (the file name plus the level
/// number) and its data type. The members are read by name, so no member is another's alias.
/// </summary>
public enum LevelScenes
{
	[SceneName("MainScene")]
	MainScene,
	[SceneName("MapScene")]
	MapScene,
	[SceneName("Garage")]
	Garage,
	[SceneName("RaceLevel"), FileName("RaceLevel", typeof(RaceLevelData))]
	RaceLevel,
	[SceneName("DunsfoldLevel"), FileName("DunsfoldLevel", typeof(DunsfoldLevelData))]
	DunsfoldLevel,
	[SceneName("BoatLevel"), FileName("BoatLevel", typeof(BoatLevelData))]
	BoatLevel,
	[SceneName("RobinLevel"), FileName("RobinLevel", typeof(RobinLevelData))]
	RobinLevel,
	[SceneName("TrakTorLevel"), FileName("TrakTorLevel", typeof(TrackTorLevelData))]
	TrakTorLevel,
}
