/*
 * Drives one shop entry button. Setup fills its texts and images from a ShopItem and stores the
 * index and callback passed back on click. It picks a coin-priced mode or an in-app purchase mode
 * from showCurrencyIcon. In coin mode, the price text turns OutOfCashColour whenever the balance
 * sent through Delegator.ShowCoinsText is below the price. In purchase mode, clicks and
 * interactability follow ShopManager.isIAPAvailable. OnEnable and OnDisable add and remove these
 * subscriptions, but OnEnable acts only after Setup has assigned the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : MonoBehaviour
{
    public Color OutOfCashColour = Color.red;
    public Text NameText;
    public Text PriceText;
    public Text ValueText;
    public Image ItemImage;
    public GameObject CurrencyIcon;
    public Image PurchasedItemIconImage;
    System.Action<int, GameObject> response;
    int myIndex;
    float myPrice;
    Color orgColor;
    Button button;
    bool isIAPButton;

    /// <summary>
    /// Stays true for coin-priced buttons; only setAvailability changes it.
    /// </summary>
    bool canBeClicked = true;

    /// <summary>
    /// Resubscribes a set-up button when it is shown again and applies the current balance and availability.
    /// </summary>
    void OnEnable() {
        if (button == null) {
            return;
        }
        // Removing before adding keeps OnEnable from adding a second copy when the handler is
        // already subscribed once.
        Delegator.ShowCoinsText -= UpdatePrice;
        Delegator.ShowCoinsText += UpdatePrice;
        if (isIAPButton) {
            ShopManager.OnIAPAvailabilityChange -= setAvailability;
            ShopManager.OnIAPAvailabilityChange += setAvailability;
        }
        UpdatePrice(Delegator.I.GetCoins());
        setAvailability();
    }

    void OnDisable() {
        Delegator.ShowCoinsText -= UpdatePrice;
        if (isIAPButton) {
            ShopManager.OnIAPAvailabilityChange -= setAvailability;
        }
    }

    void setAvailability() {
        if (isIAPButton) {
            canBeClicked = ShopManager.isIAPAvailable;
            button.interactable = canBeClicked;
        }
    }

    public void Setup(int i, ShopItem s, Color c, Sprite purchasedIcon, System.Action<int, GameObject> a, bool showCurrencyIcon) {
        button = GetComponent<Button>();
        response = a;
        myIndex = i;
        button.onClick.AddListener(WasClicked);
        if (s != null) {
            if (NameText != null) {
                NameText.text = Translation.Translate(s.ItemNameID);
            }
            if (PriceText != null) {
                PriceText.text = s.priceText;
                if (showCurrencyIcon) {
                    // The colour is saved only for coin-priced items; UpdatePrice restores it when
                    // the balance covers the price.
                    orgColor = PriceText.color;
                    myPrice = s.price;
                    UpdatePrice(Delegator.I.GetCoins());
                }
            }
            if (ItemImage != null) {
                ItemImage.sprite = s.image;
            }
            if (CurrencyIcon != null) {
                CurrencyIcon.SetActive(showCurrencyIcon);
            }
            if (ValueText != null) {
                ValueText.text = "+" + s.value;
                ValueText.color = c;
            }
            if (PurchasedItemIconImage != null) {
                if (purchasedIcon != null) {
                    PurchasedItemIconImage.sprite = purchasedIcon;
                }
                else {
                    PurchasedItemIconImage.enabled = false;
                }
            }
        }
        // Subscribes on every Setup while unsubscribing only in OnDisable; re-enabling
        // resubscribes once set up.
        Delegator.ShowCoinsText += UpdatePrice;

        // Without a currency icon, the item is treated as an in-app purchase whose clicks depend
        // on store availability.
        if (!showCurrencyIcon) {
            ShopManager.OnIAPAvailabilityChange += setAvailability;
            isIAPButton = true;
            setAvailability();
        }
    }

    public void WasClicked() {
        if (canBeClicked) {
            response(myIndex, gameObject);
        }
    }

    public void UpdatePrice(int value) {
        // myPrice stays 0 unless Setup saw showCurrencyIcon, so purchase buttons never recolour; a
        // price of 100 with 99 coins shows OutOfCashColour, while 100 coins shows the original
        // colour.
        if (PriceText != null && myPrice > 0) {
            if (value < myPrice) {
                PriceText.color = OutOfCashColour;
            }
            else {
                PriceText.color = orgColor;
            }
        }
    }
}
