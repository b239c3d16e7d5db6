/*
 * Loads the main scene when no Delegator exists; otherwise destroys its own GameObject on the next
 * scene change, closing the tutorial bubble first.
 */
using UnityEngine;

public class SceneCleanUp : MonoBehaviour 
{
	public static string MainSceneName = "MainScene";
	
	private void OnEnable ()
	{
		if(Delegator.I == null)
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene(SceneCleanUp.MainSceneName);
		}
	}
	
	private void Start ()
	{
		Delegator.I.OnSceneChange += CleanUpScene;
	}
	
	
	private void CleanUpScene ()
	{
		TutorialManager.I.CloseTutorialBubble(false, false);
		if(this != null && gameObject != null)
		{
			Destroy(gameObject);
			Delegator.I.OnSceneChange -= CleanUpScene;
		}
	}
}
