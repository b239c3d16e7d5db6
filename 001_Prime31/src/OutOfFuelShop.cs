/*
 * Builds a fuel purchase panel from ShopManager's fuel items each time it is enabled and removes
 * the buttons when it is disabled. FindTargets chooses which child slots of fuelButtonTargets
 * receive buttons. makeButtons places one button per item with non-positive duration into those
 * slots. A click goes to AskBuyFuelConfirmation: if affordable, it spawns a confirmation dialog
 * that calls BuyFuel with the item index. If not, it opens the shop and waits for the shop to
 * close before deciding whether to hide. clickedButton carries the pressed button from the click
 * to BuyFuel.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class OutOfFuelShop : MonoBehaviour
{
    public GameObject shopButtonPrefab;
    public GameObject shopDialogPrefab;
    public GameObject fuelButtonTargets;
    public Color amountTextColor;
    public Sprite PurchasedItemIcon;

    GameObject clickedButton;

    public string fuelTypeNameID = "ID_TYPE_NAME_FUEL";

    [SoundGroup]
    public string buttonClickSound = "select_01";

    [SoundGroup]
    public string buttonErrorSound = "select_negative_01";

    private void OnEnable()
    {
        makeButtons(ShopManager.I.fuels, AskBuyFuelConfirmation);
    }

    private void OnDisable()
    {
        DeleteButtons();
    }

    private void makeButtons(ShopItem[] aShopItems, System.Action<int, GameObject> aAction)
    {
        List<Transform> targets;

        if (FindTargets(aShopItems, out targets))
        {
            int buttonTransformIndex = 0;
            int remainingButtons = targets.Count;
            for (int i = 0; i < aShopItems.Length; i++)
            {
                // Items with a positive duration are skipped, but i stays the index into the full
                // array, so later lookups in ShopManager.I.fuels find the same item. Placement
                // stops once the chosen slots run out.
                if (aShopItems[i].duration <= 0 && remainingButtons > 0)
                {
                    GameObject button = Instantiate(shopButtonPrefab, targets[buttonTransformIndex], false);
                    button.GetComponent<ShopButton>().Setup(i, aShopItems[i], amountTextColor, PurchasedItemIcon, aAction, true);
                    remainingButtons--;
                    buttonTransformIndex++;
                }
            }
        }
    }

    public void SetShopButtonInteractability(bool state)
    {
        UnityEngine.UI.Button[] allButtons = GetComponentsInChildren<UnityEngine.UI.Button>();
        foreach (UnityEngine.UI.Button b in allButtons)
        {
            b.interactable = state;
        }
    }

    private int NumberOfItems(ShopItem[] aShopItems)
    {
        int nrOfItems = 0;
        for (int i = 0; i < aShopItems.Length; i++)
        {
            // Counts only the items that can get a button, meaning those with duration 0 or less.
            nrOfItems += aShopItems[i].duration > 0 ? 0 : 1;
        }
        return nrOfItems;
    }

    private bool FindTargets(ShopItem[] aShopItems, out List<Transform> oTargets)
    {
        oTargets = new List<Transform>();

        if (aShopItems != null)
        {
            int numberOfButtonTargets = fuelButtonTargets.transform.childCount;

            // With N slots, a list of at least (N+1)/2 items uses the first (N+1)/2 slots in
            // order. A shorter list uses the slots from the end down to just above (N-1)/2. For
            // N=5, 3 or more items use slots 0, 1 and 2, and 2 or fewer use slots 4 and 3. Any
            // items beyond the chosen slots get no button.
            if (NumberOfItems(aShopItems) >= (numberOfButtonTargets + 1) / 2)
            {
                for (int i = 0; i < (numberOfButtonTargets + 1) / 2; i++)
                {
                    if (fuelButtonTargets.transform.GetChild(i))
                    {
                        oTargets.Add(fuelButtonTargets.transform.GetChild(i));
                    }
                }
            }
            else
            {
                if (NumberOfItems(aShopItems) <= (numberOfButtonTargets - 1) / 2)
                {
                    for (int i = numberOfButtonTargets - 1; i > (numberOfButtonTargets - 1) / 2; i--)
                    {
                        if (fuelButtonTargets.transform.GetChild(i))
                        {
                            oTargets.Add(fuelButtonTargets.transform.GetChild(i));
                        }
                    }
                }
            }
        }
        // A null item array or zero slots leaves the list empty, so makeButtons places nothing.
        return oTargets.Count > 0;

    }

    private void DeleteButtons()
    {
        foreach (Transform tr in fuelButtonTargets.transform)
        {
            // Children are destroyed from the last index down. Unity's Destroy takes effect at the
            // end of the frame, so the objects are still present until then.
            for (int i = tr.childCount - 1; i >= 0; i--)
            {
                Destroy(tr.GetChild(i).gameObject);
            }
        }
    }

    private void AskBuyFuelConfirmation(int i, GameObject o)
    {
        clickedButton = o;

        // A price equal to the coin balance counts as affordable.
        if (ShopManager.I.fuels[i].price <= Delegator.I.GetCoins())
        {
            ShowConfirmation(ShopManager.I.fuels[i], BuyFuel, i, fuelTypeNameID);
        }
        else
        {
            // The handler is added before the shop opens and removes itself on its first call, so
            // it reacts to exactly one shop close.
            ShopManager.OnShopClosed += onShopClosed;
            Delegator.I.OpenShop(0);
        }
    }

    void onShopClosed()
    {
        ShopManager.OnShopClosed -= onShopClosed;
        // If the current level now has enough fuel, the panel hides. Otherwise it stays open and
        // only refreshes the coin display.
        if (DataMaster.I.CheckGasForLevel(DataMaster.I.CurrentLevel))
        {
            gameObject.SetActive(false);
        }
        else
        {
            Delegator.I.UpdateCoinText();
        }
    }

    private void BuyFuel(int i)
    {
        // Only a successful purchase shows the fuel on the clicked button, logs the fuel value
        // with the remaining coins, and closes the panel.
        if (ShopManager.I.TryBuyFuel(i))
        {
            ShopManager.I.ShowFuel(i, clickedButton);
            AnalyticsHandler.I.BoughtFuelForRace(ShopManager.I.fuels[i].value, Delegator.I.GetCoins());
            gameObject.SetActive(false);
        }
    }

    // show dialog to ask for confirmation of purchasing something, to avoid impulsive decision in the app store
    // i = index of item
    // a = system.action to perform if player positively responds
    private void ShowConfirmation(ShopItem s, System.Action<int> a, int i, string typeName)
    {
        MasterAudio.PlaySound(buttonClickSound);

        if (shopDialogPrefab != null)
        {
            // The dialog is parented to this panel, and the chosen action runs only if the player
            // confirms in that dialog.
            GameObject dialog = Instantiate(shopDialogPrefab, this.transform, false);

            if (dialog != null)
            {
                dialog.GetComponent<ShopConfirmationDialog>().Setup(s, typeName, i, a);
            }
        }
    }
}
