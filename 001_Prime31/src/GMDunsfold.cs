/*
 * Shared abstract base of the Dunsfold game modes, adding nothing to GM.
 */
using UnityEngine;

public abstract class GMDunsfold : GM {
}
