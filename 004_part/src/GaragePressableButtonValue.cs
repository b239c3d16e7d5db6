/*
 * Holds an integer ID on a garage button, defaulting to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class GaragePressableButtonValue : MonoBehaviour
{
    public int MyID;
    public GaragePressableButtonValue()
    {
        this.MyID = 1;
    }
    public virtual void Main()
    {
    }
}
