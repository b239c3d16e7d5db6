using UnityEngine;

/// <summary>
/// Plays the engine's part: creates what the first scene holds. The start and the tests boot through it.
/// </summary>
public static class GameHost
{
	public static void Boot()
	{
		EngineLoop.Reset();
	}
}
