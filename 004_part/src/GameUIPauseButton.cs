/*
 * Forwards a pause request to the GameUI singleton and does nothing when that instance is absent.
 */
using System;
using UnityEngine;

[Serializable]
public class GameUIPauseButton : MonoBehaviour
{
    public GameUIPauseButton()
    {
    }
    public virtual void SetPause(bool b)
    {
        if (GameUI.inst)
        {
            GameUI.inst.SetPause(b);
        }
    }
    public virtual void Main()
    {
    }
}
