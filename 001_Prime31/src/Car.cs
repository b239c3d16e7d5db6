/*
 * Serializable description of one car: garage sprites, race prefabs and a CarData record. Unlock
 * state comes from comparing the car's trophy threshold with the player's trophies. The sprite and
 * flavor text getters fall back to the car container's defaults when the car has no value of its
 * own.
 */
using System;
using UnityEngine;

[Unlock(typeof(Car))]
[Serializable]
public class Car : IButtonInfo, INextUnlock, IFlavorText, IComparable<INextUnlock>
{
	[Header("Garage Stuff")]
	public Sprite CarUnlockedImage;
	public Sprite CarLockedImage;

	[Header("Race related stuff")]
	public string FlavorText;
	public GameObject CarPreviewPrefab;
	public GameObject CarPlayerPrefab;
	public Material CarPlayerMaterial;
	public GameObject CarRivalPrefab;
	[Header("Car Data")]
	public CarData Data;

	public Car()
	{
		Data = new CarData();
	}

    /// <summary>
    /// Returns the player's car entry whose object ID equals Data.ID. When no entry matches,
    /// List.Find returns null.
    /// </summary>
    public PlayerData.Upgradable GetUpgradable()
    {
        var idKeep = Data.ID;
        return DataMaster.I.CurrentPlayer.PlayerCars.Find(o=>o.GetObjectID()==idKeep);
    }

    public string GetObjectID()
    {
		return Data.ID;
    }

    public int GetTrophiesToUnlock()
    {
		return Data.TrophiesToUnlock;
    }

    /// <summary>
    /// True only when this car's threshold exactly equals the container's NextUnlockTrophies, so
    /// cars that share a threshold all report true.
    /// </summary>
    public bool IsNextUnlock()
    {
		var nextTrophies = Delegator.I.TryGetCarContainer().NextUnlockTrophies;
		return nextTrophies == GetTrophiesToUnlock();
    }

    public bool GetComingSoon()
    {
		return Data.ComingSoon;
    }

    public bool IsUnlocked()
    {
		// The threshold is inclusive: a car needing 10 trophies is unlocked at 10 but not at 9.
		return Data.TrophiesToUnlock <= DataMaster.I.GetTrueTrophies();
	}

	public int RequiredTrophiesToUnlock()
	{
		return Data.TrophiesToUnlock;
	}

	public int CompareTo(INextUnlock other)
	{
		// Sorts ascending by required trophies, so cheaper unlocks come first.
		return RequiredTrophiesToUnlock().CompareTo(other.RequiredTrophiesToUnlock());
	}

	public Sprite NextUnlockSprite()
	{
		if (CarUnlockedImage == null)
			return Delegator.I.TryGetCarContainer().FallBackUnlocked;

		return CarUnlockedImage;
	}

	public Sprite GetUnlockedSprite()
	{
		if (CarUnlockedImage == null)
			return Delegator.I.TryGetCarContainer().FallBackUnlocked;

		return CarUnlockedImage;
	}

	public Sprite GetLockedSprite()
	{
		if (CarLockedImage == null)
			return Delegator.I.TryGetCarContainer().FallBackLocked;

		return CarLockedImage;
	}

	public string GetFlavorText()
	{
		// An empty string counts as unset here, the same as null.
		if (string.IsNullOrEmpty(FlavorText))
			return Delegator.I.TryGetCarContainer().FallBackFlavor;

		return FlavorText;
	}
}
