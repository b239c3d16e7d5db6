/*
 * Declares a popup type with an empty body, so it has only the PopupBaseUI open sound, enable
 * timestamp and close delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class RushPopup : PopupBaseUI
{
    
}
