using UnityEngine;

public class DebugEndChallenge : MonoBehaviour
{
	/// <summary>
	/// Intentionally does nothing.
	/// </summary>
	public void EndCurrentChallenge()
	{
	}
}
