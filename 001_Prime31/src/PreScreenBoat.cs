/*
 * Uses the base pre-level panel unchanged, under its own component type.
 */
using UnityEngine;

public class PreScreenBoat : GameUILoadingPanel
{
   
}
