/*
 * CubeGrid variant that carries a RobinLevelData reference for its level.
 */
using UnityEditor;
using UnityEngine;

public class EditorRobin : CubeGrid {
    public RobinLevelData Data;
}
