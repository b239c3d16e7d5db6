using System;
using UnityEngine;

/// <summary>The start: runs the game's frames on the stand-in engine.</summary>
public static class Program
{
	public static int Main(string[] args)
	{
		int frames = 600;
		for (int i = 0; i < args.Length - 1; i++)
		{
			if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
		}
		GameHost.Boot();
		int ran = EngineLoop.RunFrames(frames);
		Console.WriteLine("frames run: " + ran);
		return 0;
	}
}
