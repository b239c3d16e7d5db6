/*
 * Declares an empty class; it holds no state and does nothing.
 */
using UnityEngine;

public class WebSocketUnityWebGL
{
}
