/*
 * Each test starts a new save folder, boots to the main menu, saves the player to PLAYER.json and
 * then relaunches to check which coin count loads: 25 added coins come back, while a count edited
 * in the file is refused.
 */
using System.IO;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootsToMainMenuAndLoadsItsSaveOnTheNextLaunch()
	{
		string dir = Launch.NewSaveFolder();
		Launch.ToMainMenu();
		Assert.Equal(GameStates.MainMenu, Game.I.state);
		int coins = DataMaster.I.CurrentPlayer.Coins;

		Delegator.I.SetCoins(25, true);
		DataMaster.I.SavePlayer();
		Launch.Frames(1);
		Assert.True(File.Exists(Path.Combine(dir, "PLAYER.json")));

		Launch.ToMainMenu();
		Assert.Equal(coins + 25, DataMaster.I.CurrentPlayer.Coins);
	}

	[Fact]
	public void SaveWithWrongChecksumIsRefused()
	{
		string dir = Launch.NewSaveFolder();
		Launch.ToMainMenu();
		int coins = DataMaster.I.CurrentPlayer.Coins;
		DataMaster.I.SavePlayer();
		Launch.Frames(1);

		string path = Path.Combine(dir, "PLAYER.json");
		// Only the coin value in the saved text changes, so the reload that follows should keep
		// the count saved before.
		File.WriteAllText(path, File.ReadAllText(path).Replace("\"Coins\":" + coins, "\"Coins\":99999"));

		Launch.ToMainMenu();
		Assert.Equal(coins, DataMaster.I.CurrentPlayer.Coins);
	}
}
