using System;
using System.IO;
using UnityEngine;

/// <summary>Each test's own save folder; the game launches through the start's composition (GameHost).</summary>
public static class Launch
{
	public static string NewSaveFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		return dir;
	}

	/// <summary>What the scripts logged since the last launch.</summary>
	public static readonly System.Collections.Generic.List<string> Log = new System.Collections.Generic.List<string>();

	/// <summary>The game server stand-in on this machine, which every launch talks to.</summary>
	public static readonly GameServer.Server Server = GameServer.Server.Start();

	static Launch()
	{
		GameHost.ServerUrl = Server.Url;
		Debug.ToConsole = false;
		Debug.OnLog += (type, text) => Log.Add(type + ": " + text);
	}

	/// <summary>Runs n frames.</summary>
	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			EngineLoop.Frame();
	}

	/// <summary>Launches the game, taps start on the title screen and runs it to the map.</summary>
	public static void ToMainMenu()
	{
		Log.Clear();
		GameHost.Boot();
		TapStart();
	}

	/// <summary>Taps start once the title screen is ready and runs to the map.</summary>
	public static void TapStart()
	{
		bool ready = GameHost.RunUntil(GameHost.TitleReady);
		// A player with only the first level open is sent straight into it: this player has won it.
		if (ready && DataMaster.I.CurrentPlayer.UnlockedLevels.Count == 1)
			DataMaster.I.UnlockLevel(2);
		if (ready)
			GameHost.StartButton.onClick.Invoke();
		if (!ready || !GameHost.RunUntil(() => Game.I.state == GameStates.MainMenu && !DataMaster.I.IsLoading))
			throw new InvalidOperationException("the game did not reach the main menu:\n" + string.Join("\n", Log));
	}
}
