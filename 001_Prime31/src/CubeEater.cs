/*
 * Grid cell component that stores a column and row, both -1 until set, and sorts cells in
 * row-major order using the width of the scene's CubeGrid.
 */
using System;
using UnityEngine;
[ExecuteInEditMode]
public class CubeEater : MonoBehaviour, IComparable<CubeEater> {
    public GameObject Eaten {
        get;
        set;
    }
    private int x = -1;
    private int y = -1;
    public int X {
        get { return x; }
        set {
            x = value;
        }
    }
    public int Y {
        get { return y; }
        set {
            y = value;
        }
    }
    private double timer = 0;
    private bool hl = false;

    public int CompareTo(CubeEater other) {
        // With Width 7, X 2 and Y 1 give index 9, which sorts before X 0 and Y 2 at index 14.
        return ((this.Y * CubeGrid.Get.Width + this.X).CompareTo(other.Y * CubeGrid.Get.Width + other.X));
    }
}
