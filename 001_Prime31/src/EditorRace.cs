/*
 * CubeGrid variant that carries a RaceLevelData reference for its level.
 */
using UnityEditor;
using UnityEngine;

public class EditorRace : CubeGrid {
    public RaceLevelData Data;
}
