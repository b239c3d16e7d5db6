/*
 * Marks one level on the map. Awake checks that exactly two spot renderers and four star renderers
 * are assigned and records whether each set is usable. Start registers the marker with
 * GameDataHack when its level is within MaxLevel. Unlocked and Locked switch the spot renderer
 * pair and the stars. The unlocked state enables only the star whose index equals the level's star
 * count.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelStarterObject : MonoBehaviour
{
    public int LevelToLoad;
    public Renderer[] SpotVisualObjects;
    public Renderer[] StarVisualObjects;
    public Level LevelData;
    private Game g;
    private MapScroller m;
    /// <summary>
    /// iOk and sOk guard every array access in Unlocked and Locked, so wrongly sized arrays skip
    /// visuals instead of indexing out of range.
    /// </summary>
    private bool iOk;
    private bool sOk;
    private bool bPress;
    private bool onPoint;
    public LevelStarterObject()
    {
        this.LevelToLoad = 1;
    }
    [NonSerialized]
    public static int MaxLevel = 25;
    public virtual void Awake()
    {
        if (((Array)this.SpotVisualObjects).Length != 2)
        {
            Debug.Log("Incorrect amount of SpotVisualObjecs in LevelStarterObject-script in " + this.gameObject.name);
        }
        else
        {
            this.iOk = true;
        }
        if (((Array)this.StarVisualObjects).Length != 4)
        {
            Debug.Log("Incorrect amount of StarVisualObjects in LevelStarterObject-script in " + this.gameObject.name + ". Can't show stars.");
        }
        else
        {
            this.sOk = true;
        }
    }
    public virtual void Start()
    {
        if (Game.I != null)
        {
            this.g = Game.I;
            if (MapScroller.instance != null)
            {
                this.m = MapScroller.instance;
            }
        }
        // m is set only when both Game.I and MapScroller.instance exist, so this message appears
        // if either is missing.
        if (this.m == null)
        {
            Debug.Log("There is no MapScroller script in scene. Can't draw stars for levels on map.");
        }
        // Levels above MaxLevel (25) still run Awake and Start but are never registered.
        if (this.LevelToLoad <= LevelStarterObject.MaxLevel)
        {
            GameDataHack.inst.RegisterLevel(this);
        }
    }
    public virtual void Unlocked()
    {
        int a = 0;
        if (this.iOk)
        {
            // Spot index 0 is the locked look and index 1 the unlocked look, mirrored in Locked.
            this.SpotVisualObjects[0].enabled = false;
            this.SpotVisualObjects[1].enabled = true;
        }
        if (this.sOk)
        {
            for (a = 0; a < ((Array)this.StarVisualObjects).Length; a++)
            {
                this.StarVisualObjects[a].enabled = false;
                // At most one star renderer ends up on: a star count of 2 enables index 2, and a
                // count outside 0 to 3 leaves all four off.
                if (a == Delegator.I.TryGetLevelStars(this.LevelToLoad))
                {
                    this.StarVisualObjects[a].enabled = true;
                }
            }
        }
    }
    public virtual void Locked()
    {
        if (this.iOk)
        {
            this.SpotVisualObjects[0].enabled = true;
            this.SpotVisualObjects[1].enabled = false;
        }
        if (this.sOk)
        {
            for (int a = 0; a < ((Array)this.StarVisualObjects).Length; a++)
            {
                this.StarVisualObjects[a].enabled = false;
            }
        }
    }
    public virtual void Main()
    {
    }
}
