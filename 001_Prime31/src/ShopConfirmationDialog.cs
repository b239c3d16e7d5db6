/*
 * Shows a purchase confirmation for one ShopItem with localized texts built from format keys;
 * AcceptBuy passes the stored index to the callback and then destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopConfirmationDialog : MonoBehaviour {
	public Image ItemImage;
	public string GetID = "ID_SHOP_GET_{0}";
	public Text GetText;
	public string RewardID = "ID_SHOP_REWARD_{0}_{1}";
	public Text RewardText;
	public Text PriceText;
	System.Action<int> response;
	int index;
	string id;
	
	public void Setup(ShopItem s, string itemTypeName, int i, System.Action<int> a) {
        if (ItemImage != null) {
			ItemImage.sprite = s.image;
		}
		if (GetText != null) {
			GetText.text = string.Format(Translation.Translate(GetID), Translation.Translate(s.ItemNameID));
		}
		if (RewardText != null) {
			// RewardID's format takes the item value as {0} and the translated type name as {1}.
			RewardText.text = string.Format(Translation.Translate(RewardID), s.value, Translation.Translate(itemTypeName));
		}
		if (PriceText != null) {
			PriceText.text = s.priceText;
		}
		index = i;
		response = a;
	}

	
	public void AcceptBuy() {
		response(index);
		Destroy(gameObject);
	}
}
