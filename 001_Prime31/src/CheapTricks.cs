/*
 * Holds the catalog of tricks and works out which locked trick can be unlocked next.
 * CheapTrickData scans the tricks the current player does not own and caches the lowest trophy
 * requirement in NextUnlockCount. Each CheapTrick supplies its button info, unlock state and
 * sprites by asking DataMaster and Delegator, and orders against other unlockables by required
 * trophies.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class CheapTrickData 
    : BaseData, IChecksum, IVersioning
{
    public string ChecksumID = "TrickSum";
    public string Version = "1.0";

    public List<CheapTrick> Tricks = new List<CheapTrick>();

    public string GetPrefID()
    {
        return ChecksumID;
    }

    public string GetVersion()
    {
        return Version;
    }

    public int NextUnlockCount { get; set; }

    public int FindNextUnlockStarCount()
    {
        // Works on a copy, so removing owned tricks leaves Tricks itself untouched.
        List<CheapTrick> locked = new List<CheapTrick>(Tricks.ToArray());

        locked.RemoveAll(o => DataMaster.I.CurrentPlayer.OwnedTricks.Exists(u => u.ObjectID == o.TrickID));
        CheapTrick closest = null;

        foreach (CheapTrick item in locked)
        {
            if(closest == null)
            {
                closest = item;
                continue;
            }

            // Strict less-than keeps the earlier trick in list order when two need the same
            // trophies.
            if(item.TrophiesToUnlock < closest.TrophiesToUnlock)
            {
                closest = item;
            }
        }

        if(closest == null)
        {
            // When every trick is owned, int.MaxValue is returned and NextUnlockCount keeps its
            // previous value.
            return int.MaxValue;
        }
        else
        {
            NextUnlockCount = closest.TrophiesToUnlock;
            return closest.TrophiesToUnlock;
        }
    }
}

[System.Serializable]
[Unlock(typeof(CheapTrick))]
public class CheapTrick : IButtonInfo, INextUnlock, IComparable<INextUnlock>
{
    public string TrickID;

    public int Cost;
    public int TrophiesToUnlock = 0;

    public bool ComingSoon = false;

    public string TrickName = "TRICK_NAME_SOMETHING";
    public string TrickDescription = "TRICK_DESCRIPTION";

    public int MaxAmount = 20;
    public int AmountOnUnlock = 1;

    [Header("How strong the effect is..")]
    public float Potency = 5;

    public string GetObjectID()
    {
        return TrickID;
    }
    public bool IsUnlocked()
    {
        return DataMaster.I.HasCheapTrick(TrickID);
    }
    public bool GetComingSoon()
    {
        return ComingSoon;
    }
    public PlayerData.Upgradable GetUpgradable()
    {
        return DataMaster.I.GetOwnedTrick(TrickID);
    }
    public bool IsNextUnlock()
    {
        // Compares trophy counts only, so every trick sharing the next threshold counts as the
        // next unlock.
        return TrophiesToUnlock == Delegator.I.TryGetTrickDataContainer().NextUnlockTrophiesCount;
    }

    public int RequiredTrophiesToUnlock()
    {
        return TrophiesToUnlock;
    }

    public Sprite NextUnlockSprite()
    {
        var found = Delegator.I.TryGetTrickVisuals().FindVisual(TrickID);

        // A missing visual entry or a missing image both fall back to the shared fallback image.
        if (found != null && found.NextUnlockImage != null)
        {
            return found.NextUnlockImage;
        }
        else
        {
            return Delegator.I.TryGetTrickVisuals().FallbackNextUnlockImage;
        }
    }

    public Sprite GetUnlockedSprite()
    {
        return Delegator.I.TryGetTrickVisuals().GetGarageThumb(TrickID);
    }

    public Sprite GetLockedSprite()
    {
        return Delegator.I.TryGetTrickVisuals().GetLockedThumb(TrickID);
    }

    public int CompareTo(INextUnlock other)
    {
        return RequiredTrophiesToUnlock().CompareTo(other.RequiredTrophiesToUnlock());
    }
}
