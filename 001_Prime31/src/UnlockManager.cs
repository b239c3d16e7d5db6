using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// Prioritised queue of unlock and information popups. One coroutine shows them in turn, and
/// instances are pooled per prefab type.
/// </summary>
public class UnlockManager : MonoBehaviour 
{
	private static UnlockManager _instance;
	public static UnlockManager I { get { return _instance; } }

	/// <summary>
	/// Information popups get this minus 100 and forced upgrades get exactly this, so both outrank
	/// regular prefab priorities below that range.
	/// </summary>
	public const int NEXT_UNLOCK_PRIORITY = int.MaxValue;

	public static event Delegator.Action<object> onNewUnlockCallback;

	/// <summary>
	/// Useful for scripting events. Returns all currently available unlockables.
	/// </summary>
	public static List<INextUnlock> AvailableUnlocks = new List<INextUnlock>();

	/// <summary>
	/// Loaded Prefabs of the game.<br>
	/// Tip: By creating a new script inheriting from UnlockWindow you can make new types of unlock panels<br>
	/// And just make a prefab and assign it here to get it to show under any circumstance.
	/// </summary>
	[Serializable]
	public class UnlockPairPrefab
	{
		[HideInInspector]
		public string typeID;

		[Header("These... Go nuts.")]
		public GameObject Prefab;
		public int Priority;

		public UnlockPairPrefab(string id)
		{
			this.typeID = id;
			Priority = 0;
		}

		[Header("Which scene is arrowed")]
		public int SceneMask;


	}


	Dictionary<Type, UnlockBase> popups;

	List<UnlockBase> reusables; 


	public List<UnlockPairPrefab> UnlockTypes = new List<UnlockPairPrefab>();

	public RectTransform UnlockRoot;

	List<UnlockBase> queue;

	private Coroutine routine;
	UnlockBase current;
	private bool isRunning;

	void Awake()
	{
		_instance = this;

		reusables = new List<UnlockBase>();
		queue = new List<UnlockBase>();
		Delegator.I.OnBeforeLevelChange += onLevelChanged;

	}


	IEnumerator Start () 
	{
		// Waits until both a Car and a CheapTrick have registered before sorting. Sort uses the
		// elements' default comparison, so INextUnlock implementations must be comparable.
		while(!AvailableUnlocks.Exists(o=>(o.GetType() == typeof(Car))) || !AvailableUnlocks.Exists(o=>(o.GetType() == typeof(CheapTrick))))
		{
			yield return null;
		}

		AvailableUnlocks.Sort();

		//Remove the unlockables one doesn't meet the conditions for.
		for(int a = 0; a < AvailableUnlocks.Count; )
		{
			if(DataMaster.I.CurrentPlayer.Trophies > AvailableUnlocks[a].RequiredTrophiesToUnlock() ||
				(AvailableUnlocks[a] is Car && DataMaster.I.CurrentPlayer.PlayerCars.Find(o => (o.GetObjectID() == AvailableUnlocks[a].GetObjectID())) != null))
			{
				AvailableUnlocks.RemoveAt(a);
			}
			else a++;
		}



		NextUnlockHandler.I.UpdateNextUnlock();

	}

	/// <summary>
	/// Adds the unlock to the available unlocks
	/// </summary>
	/// <param name="nu">Nu.</param>
	public static void RegisterUnlockable(INextUnlock nu)
	{
		AvailableUnlocks.Add(nu);
	}


	/// <summary>
	/// Gets the next available unlock object.
	/// </summary>
	/// <returns>The next available unlock or null.</returns>
	public INextUnlock GetNextUnlock()
	{

		// First entry in list order whose requirement exceeds the fake trophies, e.g. fake 40 with
		// [30, 50, 80] returns the 50 one; null when none does.
		for(int a = 0; a < AvailableUnlocks.Count; a++)
		{
			if(DataMaster.I.GetFakeTrophies() < AvailableUnlocks[a].RequiredTrophiesToUnlock())
			{
				return AvailableUnlocks[a];
			}
		}

		return null;
	}

	/// <summary>
	/// Return the next unlock with specified ID, if not found null.
	/// </summary>
	/// <returns>The unlock by identifier.</returns>
	/// <param name="id">Identifier.</param>
	INextUnlock nextUnlockByID(string id)
	{
		// Only the first entry with this id is returned.
		return AvailableUnlocks.Find(o=>o.GetObjectID ()== id);

	}


	/// <summary>
	/// Tries to figure out if the object determined by id is found.
	/// </summary>
	/// <returns><c>true</c>, if unlock was found and unlocked, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	public bool NextUnlock(string id)
	{
		INextUnlock nu = nextUnlockByID(id);

		if(nu != null)
		{
			NewUnlock(nu, false);
		}

		return nu != null;
	}

	/// <summary>
	/// Removes the unlock object from the manager.<br>
	/// This is usually done for example, when a zone or car gets unlocked in any way.
	/// </summary>
	/// <param name="ID">Identifier.</param>
	public void RemoveUnlock(string ID)
	{
		// Removes only the first entry with this id.
		INextUnlock ul = AvailableUnlocks.Find(o=>o.GetObjectID() == ID);

		if(ul != null)
		{
			AvailableUnlocks.Remove(ul);
		}

	}

	void OnDestroy() 
	{
		Delegator.I.OnBeforeLevelChange -= onLevelChanged;


	}


	void onLevelChanged()
	{
		//Remove the unlockables one doesn't meet the conditions for.
		for(int a = 0; a < AvailableUnlocks.Count; )
		{
			if(DataMaster.I.CurrentPlayer.Trophies > AvailableUnlocks[a].RequiredTrophiesToUnlock() ||
				(AvailableUnlocks[a] is Car && DataMaster.I.CurrentPlayer.PlayerCars.Find(o => (o.GetObjectID() == AvailableUnlocks[a].GetObjectID())) != null))
			{
				AvailableUnlocks.RemoveAt(a);
			}
			else a++;
		}

		// Stops the showing popup and the routine; queued popups stay for the next PopupRoutine
		// start.
		if(isRunning)
		{

			if(current != null)
				current.Stop();

			current = null;
			isRunning = false;

			if(routine != null)
			{
				StopCoroutine(routine);
				routine = null;
			}
		}

	}

	//Removes unlockables that are assigned to not persist through the zones.
	void RemoveNonPersistants()
	{
		

		for(int a = 0; a < queue.Count; )
		{
			if(queue[a].PersistOnlyInMap == false)
			{
				// Interrupt runs Stop, which puts the popup into the reuse pool before it leaves
				// the queue.
				queue[a].Interrupt();
				queue.RemoveAt(a);
			}
			else a++;
		}

		NextUnlockHandler.I.UpdateNextUnlock();
	}

	/// <summary>
	/// Gets the pair based on an object.
	/// </summary>
	/// <returns>The pair.</returns>
	/// <param name="data">Data.</param>
	UnlockPairPrefab GetPair(object data)
	{
		// An exact type match wins over a base-type prefab. Every typeID must resolve through
		// Type.GetType, or the fallback search throws; data must not be null.
		UnlockPairPrefab pair = UnlockTypes.Find(o=>(o != null && (Type.GetType(o.typeID) == data.GetType())));

		if(pair == null)
		{
			pair = UnlockTypes.Find(o=>(o != null && Type.GetType(o.typeID).IsAssignableFrom(data.GetType())));
		}


		return pair;

	}

	UnlockBase GetBase(object data, ref UnlockPairPrefab pair)
	{
		UnlockBase uPrefab = pair.Prefab.GetComponent<UnlockBase>();

		// Only queued popups count as duplicates; the one currently showing has already been
		// dequeued.
		if(uPrefab.AllowDuplicates == false && queue.Exists(o=>(o.GetType() == uPrefab.GetType())))
		{
			return null;
		}

		Type t = uPrefab.GetType();

		// The pool is keyed by component type and typeID; findReusable removes the instance so it
		// cannot be handed out twice.
		UnlockBase popup = findReusable(t, pair.typeID);

		if(popup == null)
		{
			GameObject go = UIHelper.InitializeUIElement(GameObject.Instantiate(pair.Prefab));


			popup = go.GetComponent<UnlockBase>();
			popup.TypeID = pair.typeID;
			popup.AllowedMask = pair.SceneMask;
			// New instances stay inactive until AfterLaunch enables them.
			go.SetActive(false);
		}

		return popup;

	}


	/// <summary>
	/// Adds a new unlock into the queue.
	/// </summary>
	/// <param name="data">Data.</param><br>
	/// <param name="unlock">If set to <c>true</c> It is an unlock....likely.<br>
	/// Def an Unlock. Positive message and all that. Else, it's just a message to show something.</param>
	/// <param name="priority">Priority. 0 is the default so if you need a higher priority give it. <br>If somr unlock has a precise priority. IT IS FORCED.</param>
	public void NewUnlock(object data, bool unlock = true, int priority = 0)
	{

		// Duplicate check is by reference on the data object, so the same object may be queued
		// once as unlock and once as information.
		if(queue.Exists(o=>(o.ObjectData == data && o.IsUnlock == unlock)))
		{
			return;
		}

		UnlockPairPrefab pair = GetPair(data);

		if(pair == null)
		{
			Debug.LogWarning("Couldn't find a unlock popup pair for " + data.GetType());
			return;
		}

		UnlockBase popup = GetBase(data, ref pair);

		if(popup == null)
		{
			return;
		}

		PlayerData.Upgradable upgradable = null;

		if(data is PlayerData.Upgradable)
			upgradable = (PlayerData.Upgradable)data;

		if(!unlock || (upgradable != null && upgradable.UpgradeForced))
		{
				// Forced upgrades get MaxValue, information popups MaxValue minus 100; the
				// priority argument is ignored here.
				popup.TypePriority = NEXT_UNLOCK_PRIORITY - ((upgradable != null) && upgradable.UpgradeForced ? 0 : 100);
				popup.DataPriority = NEXT_UNLOCK_PRIORITY - ((upgradable != null) && upgradable.UpgradeForced ? 0 : 100);
		}
		else
		{

			popup.TypePriority = (pair.Priority);
			popup.DataPriority = priority;
		}

		popup.WasForced = (upgradable != null ) ? upgradable.UpgradeForced : false;

		popup.transform.SetParent(UnlockRoot, false);

		int ii = 0;

		// Scans past entries with higher priority, type first and data on a type tie, e.g. with all
		// DataPriority 0, type priorities [10, 5] and a new 7 insert at index 1. A tie on both stops
		// the scan, so the newcomer goes ahead of equal entries.
		while(ii < queue.Count && (popup.TypePriority < queue[ii].TypePriority ||
			(popup.TypePriority == queue[ii].TypePriority && popup.DataPriority < queue[ii].DataPriority)))
		{
			ii++;
		}

		// Must run before insertion completes; ObjectData and IsUnlock feed the duplicate check
		// above.
		popup.SetupBase(data, unlock);

		if(queue.Count < ii )
		{
			queue.Add(popup);
		}
		else
		{
			queue.Insert(ii, popup);
		}



		if(unlock)
		{
			if(onNewUnlockCallback != null)
				onNewUnlockCallback.Invoke(data);
		}


		if(!isRunning)
		{
			isRunning = true;
			routine = StartCoroutine(PopupRoutine());
		}

		Delegator.I.TryOnUnlockedSomething();

	}

	bool isNextUnlockPeak()
	{
		// An information popup at the head pre-empts the current one once the tutorial is over.
		if(0 < queue.Count && current && queue[0].IsUnlock == false && TutorialManager.I.IsTutorialLevelOver() == true)
		{
			return true;
		}

		return false;
	}

	bool wasNextUnlockForced()
	{
		if( 0 < queue.Count && queue[0].WasForced == true)
		{
			return true;
		}

		return false;
	}


	IEnumerator PopupRoutine()
	{
		isRunning = true;

		yield return null;
		yield return null;

		// Unity's object-to-bool conversion: waits until a TutorialManager instance exists.
		while(TutorialManager.I == false)
		{
			yield return null;
		}

		if(UnlockRoot != null)
		{

			// Draws the popups above every other child of the same parent.
			UnlockRoot.SetAsLastSibling();

			while(DataMaster.I.IsTitleOpen())
			{
				yield return null;
			}


			while(0 < GetQueueCount || current)
			{
				if(isNextUnlockPeak())
				{
					if(current != null)
						current.Interrupt();

					if(Dequeue(out current))
						current.Launch();
				}

				if(current == null)
				{

					if(TutorialManager.I.IsTutorialLevelOver() || wasNextUnlockForced())
					{
						if(Dequeue(out current))
						{

							current.Launch();

						}
					}
				}

				// A popup that clears IsActive is replaced by the next allowed one. A failed
				// Dequeue leaves current null, which ends this loop.
				while(current && !current.IsActive)
				{
					if(Dequeue(out current))
						current.Launch();


					yield return null;
				}

				yield return null;

			}

			isRunning = false;
		}

	}



	public bool Dequeue(out UnlockBase ub)
	{
		ub = null;

		//There is nothing to pop.
		if(queue == null || queue.Count == 0)
			return false;


		for(int i = 0; i < queue.Count; i++)
		{

			// Destroyed or disallowed entries stay queued; the first allowed one is taken, even if
			// it is not at the head.
			if(queue[i] && queue[i].Allowed)
			{
				ub = queue[i];
				queue.RemoveAt(i);
				return true;
			}
		}

		return false;

	}

	public int GetQueueCount
	{

		get
		{
			return queue.Count;
		}
	}

	public bool IsRunning()
	{
		// Reports only whether something is queued, not the routine flag or the popup currently
		// showing.
		return (0 < queue.Count);
	}


	public UnlockBase GetCurrent()
	{

		return current;
	}


	UnlockBase findReusable(Type t, string typeid)
	{
		UnlockBase ub = reusables.Find(o=>( (o.GetType() == t) && (o.TypeID == typeid)));

		if(ub)
			reusables.Remove(ub);

		return ub;

	}

	public void AddForReuse(UnlockBase o)
	{
		reusables.Add(o);
	}





#region SCENE SWAPPING AND STAGE LOADING

	void OnEnable()
	{
		// Re-assigned on enable so the singleton points here again after a disable.
		_instance = this;
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += onLevelLoaded;
	}

	void OnDisable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= onLevelLoaded;
	}

	void onLevelLoaded(UnityEngine.SceneManagement.Scene s, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		StartCoroutine( levelLoaded(s, mode) );
	}

	IEnumerator levelLoaded(UnityEngine.SceneManagement.Scene s, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		// Waits until the scene reports loaded before comparing it with the last scene.
		while(!s.isLoaded)
			yield return null;

		LevelScenes level = DataMaster.GetSceneEnumBySceneName(s.name);
		LevelScenes lastLevel = DataMaster.GetSceneEnumBySceneName(DataMaster.I.LastScene);

		// Leaving the map drops popups not marked to persist.
		if(level != LevelScenes.MapScene && lastLevel == LevelScenes.MapScene  )
		{

			RemoveNonPersistants();
		}



		routine = StartCoroutine(PopupRoutine());


	}
#endregion
}
