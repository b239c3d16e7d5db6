/*
 * Base for garage tabs that shows WrenchRoot while the subclass's CheckForUpgrades returns true.
 * It checks on Start and again on each UpgradeStarted or UpgradeDone event while enabled; the
 * event's ID is ignored.
 */
using UnityEngine;

public abstract class GarageTabBase : MonoBehaviour {

    public GameObject WrenchRoot;

    public abstract bool CheckForUpgrades();

    // Use this for initialization
    void Start() {
        setIcon();
    }

    void OnEnable() {
        Delegator.I.UpgradeStarted += onUpgradeStateChanged;
        Delegator.I.UpgradeDone += onUpgradeStateChanged;
    }

    void OnDisable() {
        Delegator.I.UpgradeStarted -= onUpgradeStateChanged;
        Delegator.I.UpgradeDone -= onUpgradeStateChanged;
    }

    void setIcon() {
        if (WrenchRoot) WrenchRoot.SetActive(CheckForUpgrades());
    }
    public void onUpgradeStateChanged(string id) {
        setIcon();
    }



}
