using System;
using UnityEngine;

/// <summary>
/// Makes the UI particle effects ("shurikens") by ID, e.g. the coins that fly from a reward to the
/// coin counter. Each effect is a copy of its prefab placed on this canvas and seen through the
/// camera named by the caller.
/// </summary>
public class UIParticleHandler : MonoBehaviour
{
	public static UIParticleHandler I;

	[Serializable]
	public class Shuriken
	{
		public string ID;
		public ParticleController Prefab;
	}

	public Shuriken[] Shurikens;

	void Awake()
	{
		I = this;
	}

	public bool FindShuriken(string id)
	{
		return find(id) != null;
	}

	/// <summary>
	/// False, with a null controller, when no effect has the ID.
	/// </summary>
	public bool InitShuriken(string id, string cameraName, out ParticleController controller)
	{
		controller = InitShuriken(id, cameraName);
		return controller != null;
	}

	public ParticleController InitShuriken(string id, string cameraName)
	{
		Shuriken shuriken = find(id);
		if (shuriken == null)
			return null;

		ParticleController controller = Instantiate(shuriken.Prefab);
		GameObject cameraObject = GameObject.Find(cameraName);
		if (cameraObject)
			controller.SetLocalParticleCamera(cameraObject.GetComponent<Camera>());
		controller.SetLocalParticleCanvas(gameObject);
		return controller;
	}

	Shuriken find(string id)
	{
		return Shurikens == null ? null : Array.Find(Shurikens, s => s.ID == id && s.Prefab);
	}
}
