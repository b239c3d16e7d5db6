/*
 * Shows the shop button's exclamation badge while an unseen special offer runs; it syncs on enable
 * and follows ShopSpecialChange until disabled.
 */
using UnityEngine;

public class ShopMapButton : MonoBehaviour {

    public GameObject ExclamationMark;

    void OnEnable()
    {
        if (ExclamationMark)
        { ExclamationMark.gameObject.SetActive(ShopManager.I.ShowSpecialExlamation()); }

        ShopManager.I.ShopSpecialChange += onSpecialChange;
    }

    void OnDisable()
    {
        ShopManager.I.ShopSpecialChange -= onSpecialChange;
    }

    void onSpecialChange(bool v)
    {
        if (ExclamationMark)
        { ExclamationMark.gameObject.SetActive(v); }
    }
}
