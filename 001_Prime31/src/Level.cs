/*
 * Serializable level configuration. attribute describes one resource bar: its maximum, drain time,
 * start value, weight and cube prefabs. Level holds a planet's grid, physics, thruster, camera,
 * blocker and hazard settings, with static defaults. curLevel is the copy used while playing. Each
 * check method replaces unset or out-of-range values with those defaults. curLevel.init validates
 * a Level and then copies its fields, but the attributes array is shared by reference, so runtime
 * changes to curValue also reach the source Level.
 */
using UnityEngine;

/// <summary>
/// Count of cubes with attributes
/// Attribute description
/// Level data for this type
/// Sceneindex
/// </summary>
[System.Serializable]
public class attribute
{
    /// <summary>
    /// Default attributes 
    /// </summary>
    public static float defConTime = 20;
    /// <summary>
    /// Used only by check to replace out-of-range values.
    /// </summary>
    public static int defMax = 20;
    public static int defWeight = 1;

    public attribute()
    {

    }

    public string AttributeName;
    public float MaxValue;
    public float ConsumeTime;
    public float StartValue;
    public int weight;
    /// <summary>
    /// Current bar value: check resets it to StartValue, and Game.Update drains it during play.
    /// </summary>
    [HideInInspector] public float curValue;
    public GameObject cubePrefab;
    public GameObject BonusCubePrefab;
    [HideInInspector] public bool bonusWaiting;

    /// <summary>
    /// MaxValue &lt;= 1 becomes 20 and weight &lt; 1 becomes 1. A negative ConsumeTime becomes 20,
    /// while 0 is kept and means no drain. StartValue is copied without being clamped to MaxValue.
    /// </summary>
    public void check()
    {
        if (AttributeName == string.Empty)
        {
            AttributeName = Level.defName;
        }

        if (MaxValue <= 1)
        {
            MaxValue = defMax;
        }

        if (ConsumeTime < 0)
        {
            ConsumeTime = defConTime;
        }

        curValue = StartValue;

        if (weight < 1)
        {
            weight = defWeight;
        }

        // With a prefab present, its tag overwrites AttributeName, so the tag wins over any name
        // set in the editor.
        if (!cubePrefab)
        {
            Debug.LogError("Attribute named " + AttributeName + " has no CubePrefab defined!");
        } else
        {
            AttributeName = cubePrefab.tag;
        }

        bonusWaiting = false;
    }
}

/// <summary>
/// All needed information to play on this Level (Planet)
/// Name of this level defined in the attribute
/// </summary>
[System.Serializable]
public class Level
{
    /// <summary>
    /// Default values 
    /// </summary>
    public static string defName = "Unnamed";
    /// <summary>
    /// Used by Level.check to replace non-positive or empty values.
    /// </summary>
    public static int defGridX = 7;
    public static int defGridY = 5;
    public static int defMinSelectionCount = 3;
    public static float defMass = 3;
    public static float defDrag = 0.7f;
    public static float defAngularDrag = 0.3f;
    public static float defMainThrusterMultiplier = 4;
    public static float defSideThrustersAddition = 0.2f;
    public static float defSideThrusterPulseStrength = 3f;

    #region Variables for Editor

    public string name = defName;
    public int GridX = defGridX;
    public int GridY = defGridY;
    public int MinSelectionCount = defMinSelectionCount;

    /// <summary>
    /// These initializers repeat the defaults as literals; check only replaces them when they are
    /// non-positive.
    /// </summary>
    public float MainThrusterMultiplier = 4;
    public float SideThrustersAddition = 0.2f;
    public float SideThrusterPulseStrength = 3;
    public int DistanceToDrive = 200;
    public float ShakeEffectTime = 0.07f;
    public float ShakeMagnitude = 0.02f;

    public int TempBlockerChance = 10;
    public int HazardsPickFrequency = 5;
    public int LevelFuelCost = 1;

    #endregion

    public LevelScenes LevelSceneIndex;
    public string loadingText;

    /// <summary>
    /// No initializer, so these three start at 0 until check puts in defMass, defDrag and
    /// defAngularDrag.
    /// </summary>
    public float Mass;
    public float Drag;
    public float AngularDrag;
    public float thrusterYposition;
    public float MissionTime;
    public Vector3 CameraFollowPosition;
    public Vector3 CameraStaringMod;
    public attribute[] attributes;

    public GameObject StaticBlockerPrefab;
    public int[] StaticBlockerLocations;
    public GameObject RemovableBlockerPrefab;
    public int[] RemovableBlockerLocations;
    public GameObject[] HazardsPrefabs;
    public GameObject HazardVisualPrefab;

    /// <summary>
    /// Replaces empty or non-positive values with defaults and validates each attribute, so
    /// attributes must not be null. A zero CameraFollowPosition becomes (0, 0, -5).
    /// DistanceToDrive, MissionTime and the blocker and hazard fields are left as they are.
    /// </summary>
    public void check()
    {
        if (name == string.Empty)
        {
            name = defName;
        }

        if (GridX <= 0)
        {
            GridX = defGridX;
        }

        if (GridY <= 0)
        {
            GridY = defGridY;
        }

        foreach (attribute item in attributes)
        {
            item.check();
        }

        if (MinSelectionCount < 1)
        {
            MinSelectionCount = defMinSelectionCount;
        }

        if (Mass <= 0)
        {
            Mass = defMass;
        }

        if (Drag <= 0)
        {
            Drag = defDrag;
        }

        if (AngularDrag <= 0)
        {
            AngularDrag = defAngularDrag;
        }

        if (MainThrusterMultiplier <= 0)
        {
            MainThrusterMultiplier = defMainThrusterMultiplier;
        }

        if (SideThrustersAddition <= 0)
        {
            SideThrustersAddition = defSideThrustersAddition;
        }

        if (SideThrusterPulseStrength <= 0)
        {
            SideThrusterPulseStrength = defSideThrusterPulseStrength;
        }

        if (CameraFollowPosition == Vector3.zero)
        {
            CameraFollowPosition = new Vector3(0, 0, -5f);
        }
    }
}

[System.Serializable]
/// <summary>
/// Current level which were copied from defined level (Levles)
/// </summary>
public class curLevel : Level
{
    public CubeData[] BasicCubeData;

    public curLevel()
    {

    }

    /// <summary>
    /// l is validated before copying, so every copied value has already been defaulted. Every Level
    /// field is copied, and BasicCubeData is left untouched.
    /// </summary>
    public void init(Level l)
    {
        // TEST if everything is OK in Level Classes
        l.check();

        name = l.name;
        LevelSceneIndex = l.LevelSceneIndex;
        loadingText = l.loadingText;
        GridX = l.GridX;
        GridY = l.GridY;
        // Copies the array reference, so curLevel and l share the same attribute objects.
        attributes = l.attributes;
        MinSelectionCount = l.MinSelectionCount;

        Mass = l.Mass;
        Drag = l.Drag;
        AngularDrag = l.AngularDrag;
        thrusterYposition = l.thrusterYposition;

        MainThrusterMultiplier = l.MainThrusterMultiplier;
        SideThrustersAddition = l.SideThrustersAddition;
        SideThrusterPulseStrength = l.SideThrusterPulseStrength;

        MissionTime = l.MissionTime;
        DistanceToDrive = l.DistanceToDrive;
        CameraFollowPosition = l.CameraFollowPosition;
        CameraStaringMod = l.CameraStaringMod;

        ShakeEffectTime = l.ShakeEffectTime;
        ShakeMagnitude = l.ShakeMagnitude;

        // These are the objects l.check just validated; running check again resets curValue to
        // StartValue and clears bonusWaiting.
        foreach (attribute item in attributes)
        {
            item.check();
        }

        StaticBlockerPrefab = l.StaticBlockerPrefab;
        StaticBlockerLocations = l.StaticBlockerLocations;

        RemovableBlockerPrefab = l.RemovableBlockerPrefab;
        RemovableBlockerLocations = l.RemovableBlockerLocations;
        TempBlockerChance = l.TempBlockerChance;

        HazardsPrefabs = l.HazardsPrefabs;
        HazardVisualPrefab = l.HazardVisualPrefab;
        HazardsPickFrequency = l.HazardsPickFrequency;
        LevelFuelCost = l.LevelFuelCost;
    }
}
