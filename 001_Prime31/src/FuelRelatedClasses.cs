/*
 * Serializable upgrade-step data: each step carries gear and coin costs plus an UpgradeTime
 * duration, GetTick adds that duration to DataMaster.UtcNow to give a finish time in ticks, and
 * GetMinutes turns it into total minutes.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

[Serializable]
public class FuelUpgradeStep : UpgradeStepBase
{
    [FormerlySerializedAs("AdditiveFuel")]
    public int GenericValue = 2;
}

[Serializable]
public class UpgradeStepBase
{
    public int GearUpgradeCost;
    public int CoinUpgradeCost;
    public UpgradeTime UpgradeTime;
    
    public bool IsZero()
    {
        // True only when all four parts are zero or negative, so any single positive part makes
        // the step timed.
        return UpgradeTime.Days <= 0 &&
               UpgradeTime.Hours <= 0 &&
               UpgradeTime.Minutes <= 0 &&
               UpgradeTime.Seconds <= 0;
    }

    public long GetTick()
    {
        DateTime now = DataMaster.UtcNow;
        return now.Add(new TimeSpan(UpgradeTime.Days, UpgradeTime.Hours, UpgradeTime.Minutes, UpgradeTime.Seconds)).Ticks;
    }

    public float GetMinutes()
    {
        return UpgradeTime.GetMinutes();
    }
}

[Serializable]
public struct UpgradeTime
{
    [Range(0, 60)]
    public int Seconds;

    [Range(0, 60)]
    public int Minutes;

    [Range(0, 24)]
    public int Hours;

    [Range(0, 365)]
    public int Days;

    public UpgradeTime(int d, int h, int m, int s)
    {
        Seconds = s;
        Minutes = m;
        Hours = h;
        Days = d;
    }

    public float GetMinutes()
    {
        // Example: 1 day, 2 hours, 30 minutes and 30 seconds gives 1440 + 120 + 30 + 0.5 = 1590.5
        // minutes.
        TimeSpan barrelTimeSpan = new TimeSpan(Days, Hours, Minutes, Seconds);
        return (float)barrelTimeSpan.TotalMinutes;
    }
}
