/*
 * Turn-based Dunsfold mode. Setup logs an error unless the scene's exact type is DunsfoldScene,
 * then logs which variant, standard or challenge, starts.
 */
using UnityEngine;

[Lister(typeof(GMDunsTB))]
public class GMDunsTB : GMDunsfold {
	public override void Setup(SceneBase scene, GAMEMODE mode){
		if (scene.GetType() != typeof(DunsfoldScene)){
			Debug.LogError(scene.GetType() + " != " + typeof(DunsfoldScene).ToString() + " @ + " + GetType().ToString());

		}
		if (mode == GAMEMODE.TELL_IT_TO_FIND_ONESELF)
			Debug.Log("Playing standard turnbased dunsfold");
		else
			Debug.Log("Playing challenge turnbased dunsfold");
	}
}
