/*
 * CubeGrid variant that carries a BoatLevelData reference for its level.
 */
using UnityEditor;
using UnityEngine;

public class EditorBoat : CubeGrid {
    public BoatLevelData Data;
}
