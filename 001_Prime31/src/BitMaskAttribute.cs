using UnityEngine;

/// <summary>
/// Shows an enum field in the inspector as a mask, so several values can be set at once.
/// </summary>
public class BitMaskAttribute : PropertyAttribute
{
}
