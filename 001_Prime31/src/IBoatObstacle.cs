using UnityEngine;

/// <summary>
/// What the boat level's obstacle pool does with an obstacle: switch it on or off, and hit it.
/// </summary>
public interface IBoatObstacle
{
	void Enable();
	void EnableObs();
	void DisableObs();
	void OnHitEnter(GameObject obj);
}
