/*
 * Scene singleton that maps JSON IDs to cube prefabs in both directions and loads a level's data
 * from a JSON TextAsset. LoadFromJSON reads the file name and data type from an attribute on the
 * scene enum value, builds the Resources path from the folder, campaign subfolder, file name and
 * level number, deserializes the text and resolves its references. On success it hands
 * GetLevelData to Delegator so other code can fetch the loaded data.
 */
using UnityEngine;
using System.Collections.Generic;

public class CubeIndexer : MonoBehaviour
{

    private static CubeIndexer _instance;

    public static CubeIndexer Get
    {
        get
        {
            // A destroyed Unity object also tests false here, so a destroyed instance is replaced
            // by a fresh scene search.
            if (!_instance)
            {
                _instance = FindObjectOfType<CubeIndexer>();
            }
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    [System.Serializable]
    public class ObjectPair
    {
        public string JsonId;
        public GameObject Prefab;
    }

    [Header("Dont remove me, or the cube editor wont work!!")]
    public GameObject CubeEater;

    [Header("Matching objects to json id's")]
    public List<ObjectPair> CubeTypes = new List<ObjectPair>();

    public static string Folder = "LevelData/";

    public static string Extension = ".json";

    public BaseLevelData tempData { get; set; }

    void Awake()
    {
        Get = this;
    }

    public string FindPair(GameObject prefab)
    {
        if (CubeTypes == null)
        {
            return string.Empty;
        }
        ObjectPair found = (CubeTypes.Find(o => o.Prefab == prefab));

        if (found != null)
        {
            return found.JsonId;
        }
        else
        {
            return string.Empty;
        }
    }

    public GameObject FindPair(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            return null;
        }

        ObjectPair found = (CubeTypes.Find(o => o.JsonId == id));

        if (found != null)
        {
            return found.Prefab;
        }
        else
        {
            return null;
        }
    }

    public void LoadFromJSON(LevelScenes t, int level)
    {

        string fileName = string.Empty;
        System.Type fileType = null;

        FileName attr = DataMaster.GetEnumAttribute<FileName>(t);

        if (attr == null)
        {
            Debug.LogError("LevelData load failed. Failed to get fileinfo");
            return;
        }

        fileName = attr.Value;
        fileType = attr.Type;

        if (string.IsNullOrEmpty(fileName) || fileType == null)
        {
            Debug.LogWarning(string.Format("Failed to load {0}{1}", t.ToString(), level));
            return;
        }

        // E.g. campaign ID X, file name Level and level 3 give LevelData/X/Level3, with no
        // extension, as Resources.Load expects.
        TextAsset res = Resources.Load<TextAsset>(Folder + DataMaster.I.CurrentCampaign.GetLevelDataFolder() + fileName + level.ToString());

        // Cleared before the null check, so a failed load leaves no callback pointing at earlier
        // data.
        Delegator.I.OnLoadLevelData = null;

        if (res == null)
        {
            Debug.LogError("Could not load level data for "+DataMaster.I.CurrentCampaign.GetLevelDataFolder() + fileName + " # " + level);
            return;
        }
        tempData = JsonUtility.FromJson(res.text, fileType) as BaseLevelData;
        tempData.LoadReferences();

        Delegator.I.OnLoadLevelData = GetLevelData;

    }
    public BaseLevelData GetLevelData()
    {

        return tempData;


    }
}
