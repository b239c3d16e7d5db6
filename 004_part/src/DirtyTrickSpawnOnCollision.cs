/*
 * On any collision, spawns the effect prefab here, destroys this object, and destroys the effect
 * two seconds later.
 */
using UnityEngine;

[System.Serializable]
public class DirtyTrickSpawnOnCollision : MonoBehaviour {
	public GameObject effect;

	public void OnCollisionEnter() {
		GameObject inst = Instantiate(effect, transform.position, Quaternion.identity);
		Destroy(gameObject);
		Destroy(inst, 2);
	}
}
