/*
 * On the first collision, spawns each listed prefab at this object's pose under the same parent
 * and asks each clone to Explode. It then asks this object to PlaySplatSound, and can destroy
 * itself after SelfDestructTime seconds.
 */
using UnityEngine;

public class CheapTrickColliderDetector : MonoBehaviour
{
	public GameObject[] SpawnTheseOnCollision;
	public bool DestroySelfOnCollision;
	public float SelfDestructTime;

	private bool alreadyCollided = false;
	private void OnCollisionEnter(Collision collision)
	{
		if (alreadyCollided == true)
		{
			return;
		}
		// Latching here means any later contact, including one during the destroy delay, spawns
		// nothing.
		alreadyCollided = true;

		GameObject Clone;
		foreach (GameObject GO in SpawnTheseOnCollision)
		{
			Clone = Instantiate(GO, transform.position, transform.rotation, transform.parent);
			if (Clone)
			{
				Clone.SendMessage("Explode", SendMessageOptions.DontRequireReceiver);
			}
		}

		gameObject.SendMessage("PlaySplatSound", SendMessageOptions.DontRequireReceiver);

		if (DestroySelfOnCollision == true)
		{
			Destroy(gameObject, SelfDestructTime);
		}
	}
}
