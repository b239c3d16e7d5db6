/*
 * Declares a component whose Start, Update and Main are empty, so it adds no behaviour.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerCarVisuals : MonoBehaviour
{
    public PlayerCarVisuals()
    {
    }
    public virtual void Start()
    {
    }
    public virtual void Update()
    {
    }
    public virtual void Main()
    {
    }
}
