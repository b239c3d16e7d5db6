using UnityEngine;

/// <summary>
/// Pooled popup driven by UnlockManager: SetupBase stores the data, Launch shows it, Stop hands the
/// instance back for reuse.
/// </summary>
public abstract class UnlockBase : MonoBehaviour {

	private bool isUnlock;
	public bool WasForced
	{
		get;
		set;
	}

	public string TypeID
	{
		get;
		set;
	}

	public int AllowedMask
	{
		get;
		set;
	}

	public bool IsActive
	{
		get;
		set;
	}

	public int TypePriority
	{
		get;
		set;
	}

	public int DataPriority
	{
		get;
		set;
	}

	public object ObjectData
	{
		get;
		set;
	}

	public bool IsUnlock
	{
		get
		{ 
			return isUnlock;
		}
	}

	[Header("(false) Will be removed from the queue, if the level changes.")]
	public bool PersistOnlyInMap = true;

	[Header("Can the queue contain duplicates of the type.")]
	public bool AllowDuplicates = true;


	/// <summary>
	/// Sets the base up.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <param name="unlock">If set to <c>true</c> unlock, else its just a information thing</param>
	public void SetupBase(object data, bool unlock)
	{
		isUnlock = unlock;
		ObjectData = data;
	}

	/// <summary>
	/// Really Launch the popup
	/// </summary>
	public void Launch()
	{
		Setup(ObjectData);
		AfterLaunch();
	}

	protected abstract void Setup(object data);

	public abstract void AfterLaunch();

	public virtual void Stop()
	{
		IsActive = false;
		gameObject.SetActive(false);

		// Returns this instance to the manager's pool; overrides must call base or the popup is
		// never reused.
		UnlockManager.I.AddForReuse(this);
	}

	public virtual void Interrupt()
	{
		Stop();
	}

	public bool Allowed
	{
		get
		{

			//The manager should do this but whatever
			bool mask =  ((AllowedMask & (1 << (int)DataMaster.I.CurrentLevelType)) == (1 << (int)DataMaster.I.CurrentLevelType))
					&& UIHelper.I.IsUnlocksBlocked == false;

			if(mask)
			{
				// Forced popups skip the tutorial gate but still need the scene bit and unblocked
				// unlocks.
				return TutorialManager.I.IsTutorialLevelOver() || WasForced;
			}

			return false;
		}
	}
}
