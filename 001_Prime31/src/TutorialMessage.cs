/*
 * Serializable settings for one tutorial message, used to choose its custom prefab or a default
 * bubble.
 */
using UnityEngine;

[System.Serializable]
public class TutorialMessage
{
    public TutorialMessageTypes TutorialMessageType;
    public GameObject CustomPrefab;
    public string CustomHeader_ID;
    public string CustomText_ID;
    public Sprite CustomImage;
    public int YModifier;
    public float MessageWaitTime;

}
