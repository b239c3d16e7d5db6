/*
 * Tags its object "Bomb" and forwards explosion requests, together with its BombType, to
 * CubeHandler.inst. ExplodeBomb passes true and disarms the bomb so later calls do nothing;
 * AskBomb passes false and leaves it armed.
 */
using System;
using UnityEngine;
[Serializable]
public class CubeBomb : MonoBehaviour
{
    public BombTypes BombType;
    private bool readyToGo = true;

    public virtual void Awake()
    {
        gameObject.tag = "Bomb";
    }

    public virtual void ExplodeBomb(int pos)
    {
        if (CubeHandler.inst && readyToGo)
            CubeHandler.inst.BombExplosion(pos, BombType, true);
        readyToGo = false;
    }

    public virtual void AskBomb(int pos)
    {
        if (CubeHandler.inst && readyToGo)
            CubeHandler.inst.BombExplosion(pos, BombType, false);
    }
}
