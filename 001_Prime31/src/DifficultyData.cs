using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

[Serializable]
public class DifficultyData : BaseData, IDataFolder, IChecksum, ILocalData, ICustomResLoad
{
    #region Variables

    private const string D_PATH = "Difficulties";

    public string CheckSumID = "CHECK_DIFFICULTY_XXX";
    public string DifficultyFileName = "MissionDifficultiesEngland";

    public List<Difficulty> Difficulties = new List<Difficulty>();

    #endregion
    
    // Retrieve Item rewards by from the current difficulties placement list.
    public int GetReward(int placement)
    {
        if (Difficulties != null)
        {
            // Exists then Find looks the current level up twice; if several entries share a level
            // ID, only the first one is used.
            if (Difficulties.Exists(o => o.GetLevelID == DataMaster.I.GetCurrentLevel()))
            {
                Difficulty currentDifficulty = Difficulties.Find(o => o.GetLevelID == DataMaster.I.GetCurrentLevel());

                if (currentDifficulty.PlacementRewards != null && currentDifficulty.PlacementRewards.Length != 0)
                {
                    if (placement < 0)
                        return 0;

                    // A placement past the last entry gets the last reward, so with rewards {100,
                    // 50, 20} placement 5 returns 20; negative placements return 0 before the
                    // clamp.
                    return currentDifficulty.PlacementRewards[Mathf.Clamp(placement, 0, currentDifficulty.PlacementRewards.Length - 1)];
                }
            }
        }

        return 0;
    }
    
    [Serializable]
    public struct Wrapper
    {
        public List<Difficulty> Difficulties;
    }
    
    public void LoadJSONFrom(string json)
    {
        // An empty or null string leaves the current list untouched instead of clearing it.
        if (string.IsNullOrEmpty(json)) return;

        Difficulties.Clear();
        Wrapper meta = JsonUtility.FromJson<Wrapper>(json);
        // If the JSON has no Difficulties field this receives null, which AddRange rejects with an
        // exception, after the list has already been cleared.
        Difficulties.AddRange(meta.Difficulties);
    }
    
    // ILocalData Method - Return the resource path local to Resources folder. For file Resources/Mission/bla, return only Mission/bla.
    public string GetLocalPath()
    {
        // The file sits in a folder with the same name, so "MissionDifficultiesEngland" resolves
        // to MissionDifficultiesEngland/MissionDifficultiesEngland.
        return DifficultyFileName + Path.DirectorySeparatorChar + DifficultyFileName;
    }

    // ILocalData Method - Return Locally loaded json.
    public string GetLocalJSON()
    {
        TextAsset asset = Resources.Load<TextAsset>(GetLocalPath());

        if (asset)
            return "{\"Difficulties\":" + asset.text + "}";

        return null;
    }

    // IDataFolder Method - Overriden because some files live in folders that hold more than one files.
    // Because of this, a generic common folder needs to exist to layout these classes neatly.
    public string GetFolder()
    {
        return ID;
    }

    // IChecksum method - Return the preference id used for the checksum.
    public string GetPrefID()
    {
        return CheckSumID;
    }
}
