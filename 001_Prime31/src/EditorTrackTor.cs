/*
 * CubeGrid variant that carries a TrackTorLevelData reference for its level.
 */
using UnityEditor;
using UnityEngine;

public class EditorTrackTor : CubeGrid {
    public TrackTorLevelData Data;
}
