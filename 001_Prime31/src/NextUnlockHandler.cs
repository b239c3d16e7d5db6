using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NextUnlockHandler : MonoBehaviour {

	public static NextUnlockHandler I;

	/// <summary>
	/// Where the stars will fly to, transform.
	/// </summary>
	public GameObject StarTarget;

	/// <summary>
	/// Root of the button.
	/// </summary>
	public GameObject WidgetRoot;

	/// <summary>
	/// Root of the all unclocks earned root.
	/// </summary>
	public GameObject AllUnlocksEarnedRoot;

	/// <summary>
	/// Next Unlocks image in the button.
	/// </summary>
	public Image NextUnlockImage;

	/// <summary>
	/// Text believe or not.
	/// </summary>
	public Text AmountText;

	/// <summary>
	/// The next unlock shown in the button.
	/// </summary>
	private INextUnlock nextUnlock;

	/// <summary>
	/// In what scene should we show next unlock icon.
	/// </summary>
	public LevelScenes WorkInScene = LevelScenes.MapScene;


	void Awake()
	{
		I = this;
		// Subscribed in Awake, earlier than the Delegator.I events in Start, so a player-data load
		// that happens before this object's Start still refreshes the button.
		Delegator.onPlayerDataLoaded += UpdateNextUnlock;

	}


	// Use this for initialization
	void Start () 
	{
		Delegator.I.onSceneSetActive += onSceneSetActive;
		Delegator.I.onSceneUnloaded += onSceneUnloaded;
		Delegator.I.onEarnedTrophiesChanged += UpdateNextUnlock;

		WidgetRoot.SetActive(false);
		AllUnlocksEarnedRoot.SetActive(false);

	} 

	void onSceneSetActive(Scene s)
	{
		LevelScenes current = DataMaster.GetSceneEnumBySceneName(s.name);

		if(current == WorkInScene)
		{
			UpdateNextUnlock();
		}
	}

	void onSceneUnloaded(Scene s)
	{
		ToggleObjects();
	}

	
	/// <summary>
	/// This will refresh the button
	/// </summary>
	public void UpdateNextUnlock()
	{
		nextUnlock = UnlockManager.I.GetNextUnlock();

		SetupButton(nextUnlock);


	}

	/// <summary>
	/// This will add the unlock to the queue
	/// </summary>
	public void OnClickedButton()
	{

		// Refresh first so the queued unlock matches the current fake trophy count and not a stale
		// one; false queues it as an information popup, not an unlock.
		UpdateNextUnlock();

		if(nextUnlock != null)
		{
			UnlockManager.I.NewUnlock(nextUnlock, false);
		}

	}

	void SetupButton(INextUnlock nu)
	{
		// ToggleObjects returns true only in the map with a non-null nextUnlock, so nu is non-null
		// inside this block when called from UpdateNextUnlock.
		if(ToggleObjects())
		{

			if(NextUnlockImage)
				NextUnlockImage.sprite = nu.NextUnlockSprite();

			if(AmountText)
				AmountText.text = (nu.RequiredTrophiesToUnlock() - DataMaster.I.GetFakeTrophies()).ToString();

		}

	}

	/// <summary>
	/// Toogles WidgetRoot
	/// </summary>
	/// <returns><c>true</c>, if WidgetRoot was switched on, <c>false</c> otherwise.</returns>
	public bool ToggleObjects()
	{
		LevelScenes scene = DataMaster.GetSceneEnumBySceneName(DataMaster.I.ActiveScene.name);

		// In the map, having no next unlock means everything is earned, so the "all earned" root
		// is shown instead of the button.
		if(scene == LevelScenes.MapScene)
		{
			if(nextUnlock != null)
			{
				WidgetRoot.SetActive(true);
				AllUnlocksEarnedRoot.SetActive(false);

				return true;
			}

			WidgetRoot.SetActive(false);
			AllUnlocksEarnedRoot.SetActive(true);
		}
		else
		{
			WidgetRoot.SetActive(false);
			AllUnlocksEarnedRoot.SetActive(false);
		}

		return false;

	}


}
