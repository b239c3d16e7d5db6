using System;
using UnityEngine;

/// <summary>The start: boots the game on the stand-in engine and runs its frames.</summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 600;
		GameHost.Multiplayer = Array.IndexOf(args, "--multiplayer") >= 0;
		for (int i = 0; i < args.Length - 1; i++)
		{
			if (args[i] == "--frames")
				frames = int.Parse(args[i + 1]);
			if (args[i] == "--server")
				GameHost.ServerUrl = args[i + 1];
		}
		var server = GameServer.Server.Start();
		if (GameHost.ServerUrl == null)
			GameHost.ServerUrl = server.Url;
		GameHost.Boot();
		GameStates last = (GameStates)(-1);
		int ran = 0;
		while (ran < frames && !EngineLoop.QuitRequested)
		{
			EngineLoop.Frame();
			ran++;
			// The player taps start once the title screen shows.
			if (Game.I && Game.I.state == GameStates.Init && GameHost.TitleReady())
				GameHost.StartButton.onClick.Invoke();
			if (Game.I && Game.I.state != last)
			{
				last = Game.I.state;
				Console.WriteLine("game state: " + last);
			}
		}
		EngineLoop.SendApplicationQuit();
		Console.WriteLine("frames run: " + ran);
		server.Stop();
		return 0;
	}
}
