/*
 * Forwards trigger enter and exit on its box collider as EnterRoad and LeftRoad messages to the
 * other collider's GameObject; a receiver is optional.
 */
using UnityEngine;

/// <summary>
/// Script for asset DunsRoad.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class DunsRoad : MonoBehaviour
{
    private void OnTriggerEnter(Collider c)
    {
        c.SendMessage("EnterRoad", SendMessageOptions.DontRequireReceiver);
    }

    private void OnTriggerExit(Collider c)
    {
        c.SendMessage("LeftRoad", SendMessageOptions.DontRequireReceiver);
    }
}
