/*
 * Realtime Dunsfold mode. Setup logs an error unless the scene's exact type is DunsfoldScene, then
 * logs whether the standard or challenge variant starts.
 */
using UnityEngine;

[Lister(typeof(GMDunsRT))]
public class GMDunsRT : GMDunsfold {
    public float Derp = 6f;
	public override void Setup(SceneBase scene, GAMEMODE mode){
		if (scene.GetType() != typeof(DunsfoldScene)){
			Debug.LogError(scene.GetType() + " != " + typeof(DunsfoldScene).ToString() + " @ + " + GetType().ToString());

		}
		if (mode == GAMEMODE.TELL_IT_TO_FIND_ONESELF)
			Debug.Log("Playing standard realtime dunsfold");
		else
			Debug.Log("Playing challenge realtime  dunsfold");
	}
}
