/*
 * Serializable data for one shop item; priceText and isAvailable are properties, so Unity does not
 * serialize them.
 */
using UnityEngine;

[System.Serializable]
public class ShopItem
{
    public string ItemNameID;
    public Sprite image;
    public string priceText { get; set; }
    public bool isAvailable { get; set; }
    public string productID;
    public int value;
    public float price;
    public int duration;
}
