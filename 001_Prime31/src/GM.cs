/*
 * Base asset for game modes; subclasses implement Setup for the scene and mode.
 */
using UnityEngine;

public abstract class GM : ScriptableObject{
	public abstract void Setup(SceneBase scene, GAMEMODE mode);
}
