/*
 * Fills one offer item widget with its icon and a count formatted into the translated prefix.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopSpecialOfferWidget : MonoBehaviour{
    public Image ItemIcon;
    public Text CountText;

    public void Setup(ShopItemData d)
    {
        if (ItemIcon == null || CountText == null || d == null || d.Icon == null)
        {
            return;
        }
        ItemIcon.sprite = d.Icon;
        CountText.text = string.Format(Translation.Translate(d.Prefix), d.Count);
        // Fuel tank widgets destroy themselves once the player's max fuel is 40 or more, even
        // though their icon and text were already set.
        if (d.Type == RewardType.FUELTANK && DataMaster.I.CurrentPlayer.MaxFuel.MaxFuel >= 40) {
            Destroy(gameObject);
        }
    } 
}
