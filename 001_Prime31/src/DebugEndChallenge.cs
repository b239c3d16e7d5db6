using UnityEngine;

public class DebugEndChallenge : MonoBehaviour
{
	/// <summary>
	/// Ends the running level through its scene's own game over, which works out the result.
	/// </summary>
	public void EndCurrentChallenge()
	{
		if (Delegator.I.CurrentScene)
			Delegator.I.CurrentScene.GameOver();
	}
}
