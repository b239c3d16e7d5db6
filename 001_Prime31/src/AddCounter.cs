/*
 * Keeps ad-watch cooldown expiry times as UTC ticks. WatchedAdd appends now plus the cooldown,
 * Validate drops expired entries, and GetShortestSpan returns the earliest expiry, or
 * long.MaxValue when none remain.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class AddCounter
{
    [SerializeField]
    public List<long> Ticks = new List<long>();

    public AddCounter()
    {

    }

    public void WatchedAdd()
    {
        System.DateTime now = DataMaster.UtcNow;

        long add = now.AddMinutes(DataMaster.I.AdWatchCooldown).Ticks;

        Ticks.Add(add);
    }

    public long GetShortestSpan()
    {
        long shortest = long.MaxValue;

        for (int i = 0; i < Ticks.Count; i++)
        {
            if(Ticks[i] < shortest)
            {
                shortest = Ticks[i];
            }
        }

        return shortest;
    }

    public void Validate()
    {
        int i = 0;

        // The index advances only when nothing is removed, because RemoveAt shifts the next entry
        // into slot i.
        while (i < Ticks.Count)
        {
            if (DataMaster.UtcNow.Ticks > Ticks[i])
            {
                Ticks.RemoveAt(i);

            }
            else
            {
                i ++;
            }
        }

    }
}
