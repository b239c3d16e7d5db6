/*
 * Keeps the secondary objectives for levels. LoadAllObjectives fills a static list from the
 * Resources folder, and GetSecondaryObjective picks entries matching the current level's
 * difficulty IDs. RunObjective makes an instantiated copy, initializes it with a value and shows
 * it in the objective UI. ActiveObjectives is assigned from outside, and IsCompleted checks
 * whether all of them are done. With Enabled false, loading does nothing, GetSecondaryObjective
 * reports no objectives and completion counts as met.
 */
using System.Security.Cryptography;
using System.Collections.Generic;

using UnityEngine;
public static class AdditionalObjectives
{
    public static bool Enabled = true;

    private const string OBJ_FOLDER = "Objectives";

    static List<ObjectiveBase> secondaryObjectives = new List<ObjectiveBase>();

    static List<ObjectiveBase> activeObjectives = null;
    public static List<ObjectiveBase> ActiveObjectives
    {
        get
        {
            return activeObjectives;
        }

        set
        {
            activeObjectives = value;
        }
    }

    public static void LoadAllObjectives()
    {
        if( !Enabled)
        {
            return;
        }
        // Appends to the existing list without clearing it first, so GetObjective returns the
        // first entry with a matching ID.
        Object[] objectives = Resources.LoadAll(OBJ_FOLDER, typeof(ObjectiveBase));

        for (int i = 0; i < objectives.Length; i++)
        {
            secondaryObjectives.Add((ObjectiveBase)objectives[i]);
        }


    }

    public static ObjectiveBase GetObjective(string id)
    {
        return secondaryObjectives.Find(o => o.ObjectiveID == id);
    }

    public static ObjectiveBase RunObjective(ObjectiveBase objBase, float value)
    {
        ObjectiveBase newobj = GameObject.Instantiate<ObjectiveBase>(objBase);

        newobj.Initialize(value);

        if (ObjectiveAnchorUI.I.ObjectiveUI)
        {
            ObjectiveAnchorUI.I.ObjectiveUI.LoadObjectiveUI(newobj);
        }
        return newobj;
    }

    public static bool GetSecondaryObjective(out List<ObjectiveBase> objectives, out Difficulty difficulty)
    {
        difficulty = DataMaster.I.GetDifficulty(DataMaster.I.CurrentLevel);

        if (difficulty != null && difficulty.SecondaryReqID != null
            && Enabled)
        {

            objectives = new List<ObjectiveBase>();


            // Only indices present in both arrays are used, e.g. 3 IDs and 2 values check just 2
            // objectives; IDs with no loaded objective are skipped.
            for (int i = 0; i < Mathf.Min(difficulty.SecondaryReqID.Length, difficulty.SecondaryReqVal.Length); i++)
            {
                ObjectiveBase b = AdditionalObjectives.GetObjective(difficulty.SecondaryReqID[i]);

                if (b != null)
                {
                    objectives.Add(b);
                }
            }

            // Returns false when no ID matched, although objectives then holds an empty list
            // rather than null.
            return 0 < objectives.Count;


        }
        objectives = null;
        return false;
    }

    public static bool IsCompleted
    {
        get
        {
            // A null or empty list counts as completed, so a level without secondary objectives
            // never blocks completion.
            if (activeObjectives == null || !Enabled)
            {
                return true;
            }
            if (activeObjectives.Count == 0)
            {
                return true;
            }
            else
            {
                return activeObjectives.TrueForAll(o => o.Completed());
            }
        }
    }
}
