using UnityEngine;

[System.Serializable]
public class EnemyGroup
{
	// Public variables that are changeable using the Unity GUI, these are declared by public on the top line below the comment.
	public GameObject[] EnemyPrefabs;
	public Transform StartPosition;
	public float GroupSpeed = 2;
	public float GroupVanishDistance = 6f;
	
	/// <summary>
	/// Seconds, used with fuzziness by the spawner.
	/// </summary>
	public float FuzzySpawnInterval = 12f;
}
