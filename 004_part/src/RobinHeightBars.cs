/*
 * Positions height markers for a scene. On start it raises the record marker to the player's
 * personal best for the current level and sets each medal bar's height from the parent's
 * RobinScene. Every frame it slides its own transform along x to follow a tracked object. Only y
 * changes for the markers and only x for this transform.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class RobinHeightBars : MonoBehaviour {

    public Transform ObjectToTrack;

    public Transform MyRecordObject;
    public Transform[] MedalBars;

    private Game g;
    private Transform mt;
    public virtual void Start () {
        g = Game.I;
        mt = gameObject.transform;

        int personalBest;
        RobinScene rs;
        int[] heights;
        // A best of zero or less leaves the record marker where it is.
        if (MyRecordObject && Delegator.I.TryGetPersonalBest(DataMaster.I.CurrentLevel) > 0) {
            personalBest = Delegator.I.TryGetPersonalBest(DataMaster.I.CurrentLevel);
            Vector3 ho = MyRecordObject.position;
            ho.y = personalBest;
            MyRecordObject.position = ho;
        }

        rs = ((RobinScene) ((Component)transform.parent).gameObject.GetComponent(typeof(RobinScene)));
        heights = null;
        if (rs != null) heights = rs.GetRobinMedalHeights();


        // In a new game every bar is first dropped to y = -10, and the loop below overwrites only
        // the bars that have a height, so with 3 bars and 2 heights the third stays at -10.
        if (Game.I.GameMode == GAMEMODE.NEWGAME)
        {
            for (int i = 0; i < MedalBars.Length; i++)
            {
                int in1;
                Vector3 lala;
                in1 = -10;
                lala = MedalBars[i].position;
                lala.y = in1;
                MedalBars[i].position = lala;
            }
        }
        if ( !RuntimeServices.EqualityOperator(MedalBars, null) && rs != null && !RuntimeServices.EqualityOperator(heights, null)) {
            for (int i = 0; i < MedalBars.Length && i < heights.Length; i++) {
                int wk;
                Vector3 lf;
                wk = heights[i];
                lf = MedalBars[i].position;
                lf.y = wk;
                MedalBars[i].position = lf;
            }
        }
    }

    // Update is called once per frame
    public virtual void Update () {
        if ((bool) ObjectToTrack) {
            float x = ObjectToTrack.position.x;
            Vector3 v = mt.position;
            v.x = x;
            mt.position = v;
        }
    }
    public virtual void Main() {
    }
}
