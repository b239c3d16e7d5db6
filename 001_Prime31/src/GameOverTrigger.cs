/*
 * Calls the current scene's OnGameOver when a collider tagged PlayerTag first enters this trigger.
 * If the scene lacks IGameOverTrigger, only an error is logged.
 */
using UnityEngine;

public class GameOverTrigger : MonoBehaviour {
	IGameOverTrigger ig;

	[Header("Requires scene to implement IGameOverTrigger")]
	public string PlayerTag = "Player";

	void Start() {
		if (Delegator.I.CurrentScene is IGameOverTrigger)
			ig = (IGameOverTrigger) Delegator.I.CurrentScene;
		else
			Debug.LogError(typeof(IGameOverTrigger) + " bzzzzzzzzz");
	}
	void OnTriggerEnter(Collider col){
		if ( enabled && col.tag == PlayerTag && ig != null){
			ig.OnGameOver();
			// Once disabled, the enabled check makes later entries do nothing.
			enabled = false;
		}
	}
}
