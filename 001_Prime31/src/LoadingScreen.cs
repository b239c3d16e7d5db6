using UnityEngine;

/// <summary>
/// The loading overlay that DataMaster holds as LoadingCanvas. The canvas object stays active and
/// the overlay panel in it is shown while something loads.
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	[Tooltip("The overlay shown while loading; this object itself when empty.")]
	public GameObject LoadingPanel;

	public void EnableLoadingScreen()
	{
		setShown(true);
	}

	public void DisableLoadingScreen()
	{
		setShown(false);
	}

	void setShown(bool value)
	{
		(LoadingPanel ? LoadingPanel : gameObject).SetActive(value);
	}
}
