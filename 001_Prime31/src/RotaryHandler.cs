/*
 * Tracks each rotary's vehicle count and reward flag in rotarysValues and copies them to and from
 * the current player's saved data. When the player loads, the saved list is rebuilt into the
 * dictionary and the saved start tick is restored. TrafficRotary objects register through
 * TryAddTrafficRotary, which copies their stored count onto them. The start tick and elapsed
 * minutes decide how many vehicles a return visit brings, and claiming or clearing rewards moves
 * that tick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//  Description:
//  Handle all rotary logic with the RotaryValues class. Call LoadValuesFromFile() at the beginning to get values for saving the positions and amount of trafficCars at start up of the level. Call SaveValuesToFile() to save values at level end.
//

public class RotaryHandler : RotaryBase {
    public static RotaryHandler I; //  Singleton

    public float timerInterval; //  Number of minutes 
    public int numberOfRotarys; //  Max rotary Count
    public int numberOfVehicles; //  Max vehicle count
    public int firstLevel; //  Offset level from which on rotaries can be unlocked
    Dictionary<int, RotaryValues> rotarysValues;
    Dictionary<int, TrafficRotary> trafficRotarys;

    /// <summary>
    /// Set by SetTimeFactor and reset to 0 on every read of NumberOfVehicles, so it only holds a
    /// value from the last call.
    /// </summary>
    int timeFactor = 0;
    readonly int vehicleCount;
    readonly int rewardCount;
    long startTick;
    public bool RotaryValuesLoaded { get; set; } = false;

    public static int SpawnedVehicleCount = 0;
    /// <summary>
    /// Each read can restart the timer. When the interval has passed and nothing is rewarded,
    /// SetTimeFactor stores the current time as the new start tick, so a second read right after
    /// yields 0.
    /// </summary>
    public int NumberOfVehicles { get => numberOfVehicles * GetTimeFactor(); } //  adjust dependant on time elapsed since last visit
    public int NumberOfRotarys { get => numberOfRotarys; } //  get number of rotaries
    public bool IsRotaryLevel { get => CurrentLevel >= firstLevel; }
    /// <summary>
    /// startTick stays 0 until a saved non-zero tick is loaded or the timer is first restarted.
    /// </summary>
    public bool IsFirstLevel { get => IsRotaryLevel == true && startTick <= 0; }
    public bool IsRotaryReady { get => IsRotaryLevel == true && numberOfVehicles > 0; }
    public bool IsRotaryVehicles { get => SpawnedVehicleCount > 0; }


    private void Awake() {


        startTick = 0;
        RotaryValuesLoaded = false;
        //  Check singleton
        if (I == null) {
            I = this;
            SpawnedVehicleCount = 0;
        }
    }

    private void Start() {
        rotarysValues = new Dictionary<int, RotaryValues>();
        trafficRotarys = new Dictionary<int, TrafficRotary>();
    }

    private void OnEnable() {
        DataMaster.onPlayerLoaded += onPlayerLoaded;
    }

    private void OnDisable() {
        DataMaster.onPlayerLoaded -= onPlayerLoaded;
    }

    /// <summary>
    /// Moves the timer only while no rotary is rewarded; otherwise startTick is kept and false is
    /// returned.
    /// </summary>
    bool SetStartTick(long argStartTick) {
        if (GetRewardCount() <= 0) {
            startTick = argStartTick;
            SaveStartTick(startTick);
            return true;
        }

        return false;
    }

    void SaveStartTick(long argStartTime) {
        DataMaster.I.CurrentPlayer.rotaryTick = argStartTime;
    }

    public double GetElapsedTime() {
        // With startTick at 0 this counts minutes since the tick origin, which exceeds any
        // interval.
        TimeSpan tSpan = TimeSpan.FromTicks(DataMaster.UtcNow.Ticks - startTick);
        return tSpan.TotalMinutes;
    }

    void SetTimeFactor() {
        if (GetRewardCount() <= 0) {
            // Example: timerInterval 30 and 95 minutes elapsed give 3, which goes through
            // LimitToRange with bounds 1 and numberOfRotarys.
            int tValue = (int)(GetElapsedTime() / timerInterval); //  The elapsed time * (int)(1f / timerInterval)
            timeFactor = LimitToRange(tValue, 1, numberOfRotarys);
            // Checked before the tick is reset on the next line, so a startTick of 0 still forces
            // a factor of 2.
            timeFactor = IsFirstLevel == false ? timeFactor : 2;
            SetStartTick(DataMaster.UtcNow.Ticks);
        }
    }

    int GetTimeFactor() {
        timeFactor = 0;               //  Calculate number of vehicles to spawn for each rotary after some time has elapsed since last visit 
        if (CurrentLevel >= firstLevel && GetElapsedTime() >= timerInterval) SetTimeFactor();//  Do not calculate with each access in case of rewardCount & vehicleCount < numberOfVehicles

        return timeFactor;
    }

    public bool TimeToFullRotarys(out int oTimeLeft) {
        oTimeLeft = 0;
        // The time left is interval times fillable rotaries, minus elapsed minutes. Example: 2
        // rotaries, interval 30 and 45.4 minutes elapsed give 14.6, which rounds to 15 and becomes
        // 900. Rounding happens before the * 60, so the result is always whole minutes in seconds.
        if(FillableRotaryCount(out int tRotaryCount) == true) {
            float tMultiplyAdd = (tRotaryCount) * timerInterval;
            oTimeLeft = Mathf.RoundToInt(tMultiplyAdd - (float)GetElapsedTime()) * 60;
            return (oTimeLeft > 0);
        }

        return false;
    }

    //  Add vehicles
    public bool TryAddVehicles(int argRotaryId, int argVehicleCount) {
        if (rotarysValues.ContainsKey(argRotaryId) && argVehicleCount > 0) {
            int tVehicleCount = rotarysValues[argRotaryId].vehicles;
            rotarysValues[argRotaryId].vehicles += argVehicleCount;
            SaveValuesToFile();
            return true;
        }

        return false;
    }

    //  Remove a vehicle
    public bool TryRemoveVehicle(int argRotaryId) {
        // The count never drops below zero; an empty rotary returns false and nothing is saved.
        if (rotarysValues.ContainsKey(argRotaryId) && rotarysValues[argRotaryId].vehicles > 0) {
            rotarysValues[argRotaryId].vehicles--;
            SaveValuesToFile();

            return true;
        }

        return false;
    }

    public bool TryGetVehicleCount(int argRotaryId, out int outVehicleCount) {
        outVehicleCount = 0;
        if(rotarysValues.ContainsKey(argRotaryId)) {
            outVehicleCount = rotarysValues[argRotaryId].vehicles;
            return true;
        }

        return false;
    }

    public bool FillableRotaryCount(out int oRotaryCount) {
        oRotaryCount = 0;
        // Returns true whenever any rotary is known, even if none is fillable. It compares against
        // the raw field, not NumberOfVehicles, so it does not touch the timer.
        if(rotarysValues != null && rotarysValues.Count > 0) {
            foreach(KeyValuePair<int, RotaryValues> dRotary in rotarysValues) {
                if(dRotary.Value.vehicles < numberOfVehicles) { oRotaryCount++; }
            }

            return true;
        }

        return false;
    }

    public bool TryAddRotaryValues(int argRotaryId, RotaryValues argRotaryValues, bool aSaveToFile = true) {
        if (argRotaryId >= 0 && argRotaryValues != null) {
            argRotaryValues.rotaryId = argRotaryId;
            // Replaces any entry with the same id. With aSaveToFile false nothing is written to
            // the player data.
            rotarysValues[argRotaryId] = argRotaryValues;
            SaveValuesToFile(aSaveToFile);
            return true;
        }

        return false;
    }

    //  Get rotary values
    public bool TryGetRotaryValues(int argRotaryId, out RotaryValues outRotaryValues) {
        // On a miss the out value is a fresh RotaryValues, not null, which TryAddTrafficRotary
        // relies on to register defaults for unknown ids.
        outRotaryValues = new RotaryValues();
        if (rotarysValues.ContainsKey(argRotaryId)) {
            outRotaryValues = rotarysValues[argRotaryId];
            return (outRotaryValues != null);
        }

        return false;
    }

    //  Try get reward for a rotary if it's spawned
    public bool TrySetRotaryReward(int argRotaryId) {
        if (rotarysValues.ContainsKey(argRotaryId)) {
            RotaryValues tRotaryValue = rotarysValues[argRotaryId];
            // A rotary can be rewarded only once it is empty, and only once until
            // TryRemoveRotaryReward clears the flag.
            if (tRotaryValue.vehicles <= 0 && tRotaryValue.rewarded == false) {
                rotarysValues[argRotaryId].rewarded = true;
                SaveValuesToFile();
                return true;
            }
        }
        return false;
    }

    //  Remove the reward of a rotary and restart its timer
    public bool TryRemoveRotaryReward(int aRotaryId) {
        if (rotarysValues.ContainsKey(aRotaryId)) {
            // The flag is cleared before SetStartTick so the reward count can reach zero. The
            // timer restarts only if no other rotary is still rewarded.
            rotarysValues[aRotaryId].rewarded = false;
            SetStartTick(DataMaster.UtcNow.Ticks);
            SaveValuesToFile();
            return true;
        }
        return false;
    }

    //  Get number of rewarded rotaries
    public int GetRewardCount() {
        int tRewardCount = 0;
        if (rotarysValues != null) {
            foreach (KeyValuePair<int, RotaryValues> dRotaryValue in rotarysValues) {
                tRewardCount += dRotaryValue.Value.rewarded == true ? 1 : 0;
            }
        }

        return tRewardCount;
    }

    //  Get number of placed vehicles
    public int GetVehicleCount() {
        int tVehicleCount = 0;
        if (rotarysValues != null) {
            foreach (KeyValuePair<int, RotaryValues> dRotaryValue in rotarysValues) {
                tVehicleCount += dRotaryValue.Value.vehicles;
            }            
        }

        return tVehicleCount;
    }

    //  Save rotary vehicle count etc. to local player
    public void SaveValuesToFile(bool aSaveToFile = true) {

        if (rotarysValues != null) {
            //  be sure next caravan push is actually a fresh one after save for vehicle changes
            if (aSaveToFile == true) {
                PushNotificationsHelper.CaravansFull();
                // Update Current Values
                DataMaster.I.CurrentPlayer.placedRotarys.Clear();
                // The list is cleared and rebuilt each time, so entries removed from the
                // dictionary also disappear from the save.
                DataMaster.I.CurrentPlayer.rotaryTick = startTick;
                foreach (KeyValuePair<int, RotaryValues> dRotaryValue in rotarysValues) {
                    PlayerData.RotaryData tRotaryData = new PlayerData.RotaryData();
                    tRotaryData.rotaryId = dRotaryValue.Value.rotaryId;
                    tRotaryData.vehicles = dRotaryValue.Value.vehicles;
                    tRotaryData.rewarded = dRotaryValue.Value.rewarded;
                    DataMaster.I.CurrentPlayer.placedRotarys.Add(tRotaryData);
                }
            }
        }
    }

    //  Load savefile into dictionary
    public bool LoadValuesFromFile(out Dictionary<int, RotaryValues> outData) {
        // Any registered traffic rotaries are removed first, with their vehicles, before the data
        // is reloaded.
        TryRemoveTrafficRotarys();
        outData = new Dictionary<int, RotaryValues>();

        // onPlayerLoaded passes the field itself as the out argument, so the assignment above has
        // already replaced rotarysValues with an empty dictionary. The reward count is therefore
        // zero here and the saved tick is always taken.
        SetStartTick(DataMaster.I.CurrentPlayer.rotaryTick);

        foreach (PlayerData.RotaryData tRotaryData in DataMaster.I.CurrentPlayer.placedRotarys) {
            RotaryValues tRotaryValues = new RotaryValues();
            tRotaryValues.rotaryId = tRotaryData.rotaryId;
            tRotaryValues.vehicles = tRotaryData.vehicles;
            tRotaryValues.rewarded = tRotaryData.rewarded;

            outData[tRotaryData.rotaryId] = tRotaryValues;
        }

        return (outData.Count > 0);
    }

    public void onPlayerLoaded(int i) {

        LoadValuesFromFile(out rotarysValues);
        RotaryValuesLoaded = true;
    }

    //
    //  Trafic Cars:
    //

    public bool TryAddTrafficRotary(TrafficRotary argTrafficRotary) {

        if (argTrafficRotary != null) {
            int tVehicleCount = 0;
            RotaryValues tRotaryValues = new RotaryValues();
            // Values and count are read before registering, so a known rotary keeps its stored
            // data and an unknown one gets defaults with 0 vehicles. The values are stored without
            // saving.
            TryGetRotaryValues(argTrafficRotary.rotaryId, out tRotaryValues);
            TryGetVehicleCount(argTrafficRotary.rotaryId, out tVehicleCount);
            TryAddRotaryValues(argTrafficRotary.rotaryId, tRotaryValues, false);
            trafficRotarys[argTrafficRotary.rotaryId] = argTrafficRotary;
            // The rotary is stored in trafficRotarys before the reward and vehicles are placed on
            // it.
            RotaryRewards.I.TryPlacePickUpReward(argTrafficRotary);
            argTrafficRotary.TryPlaceVehicles(tVehicleCount);
            return true;
        }

        return false;
    }

    public bool TryGetTrafficRotary(int argRotaryId, out TrafficRotary outTrafficRotary) => trafficRotarys.TryGetValue(argRotaryId, out outTrafficRotary);

    public bool TryRemoveTrafficRotary(int argRotaryId) {
        if (trafficRotarys.ContainsKey(argRotaryId)) {
            trafficRotarys[argRotaryId].TryRemoveAllVehicles();
            Destroy(trafficRotarys[argRotaryId]);
            return trafficRotarys.Remove(argRotaryId);
        }
        return false;
    }

    public bool TryRemoveTrafficRotarys() {
        if (trafficRotarys.Count > 0) {
            // Iterates over a copy of the keys because removing entries while enumerating the
            // dictionary itself would throw.
            List<int> tRotaryIds = trafficRotarys.Keys.ToList();
            for (int iRotary = tRotaryIds.Count - 1; iRotary >= 0; iRotary--) {
                int tRotaryId = tRotaryIds[iRotary];
                if (trafficRotarys.ContainsKey(tRotaryId)) {
                    TrafficRotary tRotary = trafficRotarys[tRotaryId];
                    trafficRotarys[tRotaryId].TryRemoveAllVehicles();
                    trafficRotarys.Remove(tRotary.rotaryId);
                    Destroy(tRotary);
                }
            }

            // True only when the dictionary ends up empty; false also when there was nothing to
            // remove.
            return (trafficRotarys.Count <= 0);
        }

        return false;
    }
}
