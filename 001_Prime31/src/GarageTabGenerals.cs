/*
 * Returns true at the first general upgrade in DataMaster flagged UPGRADING, and false when none
 * is or the list is empty.
 */
using UnityEngine;

public class GarageTabGenerals : GarageTabBase {

    public override bool CheckForUpgrades() {
        foreach (PlayerData.Upgradable upgrad in DataMaster.I.GeneralUpgrades)
            if (upgrad.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING))
                return true;
        
        return false;
    }
}
