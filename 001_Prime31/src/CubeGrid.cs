/*
 * Abstract grid base with a lazily found scene-wide instance, a static shared list of eaters, and
 * a width and height each clamped to 3 through 7.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public abstract class CubeGrid : MonoBehaviour {
    public Delegator.Action<CubeEater> onEatenCube;
    public static CubeGrid Get {
        get {
            // The bool cast uses Unity's destroyed-object check, so a destroyed grid also triggers
            // a new scene search.
            if(!(bool)_instance) {
                _instance = FindObjectOfType<CubeGrid>();
            }
            return _instance;
        }
    }

    private static CubeGrid _instance;

    public static bool MouseDown {
        get;
        set;
    }

    [HideInInspector]
    public int LevelNumber;

    private int w = 7;
    public static List<CubeEater> Eaters;

    public int Width {
        get {
            return w;
        }
        set {
            // Out-of-range input is clamped rather than rejected: 10 stores 7 and 1 stores 3.
            w = Mathf.Clamp(value, 3, 7);
        }
    }

    private int h = 5;

    public int Height {
        get {
            return h;
        }
        set {
            h = Mathf.Clamp(value, 3, 7);
        }
    }
    private bool updateSelection = false;
}
