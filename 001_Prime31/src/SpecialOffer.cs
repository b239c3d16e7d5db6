/*
 * Serializable data for a special offer bundle and its reward items; priceText, store
 * availability, receipt and timeLeft are properties, so Unity does not keep them in serialized
 * data.
 */
using UnityEngine;

[System.Serializable]
public class SpecialOffer
{
    public GameObject SpecialOfferAreaPrefab;
    public string priceText { get; set; }
    public string OfferNameID;
    public string AdditionalTextID;
    public bool isAvailableInStore { get; set; }
    public bool hasReceipt { get; set; }
    public bool NonConsumable;
    public string productID;
    public ShopItemData[] Items;
    public float timeLeft { get; set; }
}

[System.Serializable]
public class ShopItemData
{
    public RewardType Type;
    public Sprite Icon;
    public int Count;
    public string Prefix;
}
