/*
 * CubeGrid variant that carries a DunsfoldLevelData reference for its level.
 */
using UnityEditor;
using UnityEngine;

public class EditorDunsfold : CubeGrid {
    public DunsfoldLevelData Data;
}
