/*
 * Base class for back-action handlers, each enabled per level type by a bit mask and ordered by
 * Priority.
 */
using UnityEngine;

public abstract class BackOverrider : MonoBehaviour, System.IComparable<BackOverrider>
{
	[BitMask]
	public LevelScenes EnabledInLevels;

	[Header("Lower value is prioritized.")]
	public int Priority;

	public abstract bool IsValid();
	public abstract void OnGoBack();

	public virtual int CompareTo(BackOverrider other)
	{
		if(other.Allowed() && Allowed())
			return this.Priority.CompareTo(other.Priority);

		// If either handler is not allowed, this one sorts after the other.
		return 1;
	}
	public bool Allowed()
	{
		// Level type 2 is allowed only if bit value 4 is set in EnabledInLevels.
		return (((int)EnabledInLevels & (1 << (int)DataMaster.I.CurrentLevelType)) == (1 << (int) DataMaster.I.CurrentLevelType));
	}

}
