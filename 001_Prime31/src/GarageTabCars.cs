/*
 * Returns true at the first car of the current player flagged UPGRADING, and false when none is,
 * or when the player has no cars.
 */
using UnityEngine;

public class GarageTabCars : GarageTabBase {

    public override bool CheckForUpgrades() {
        foreach (PlayerData.Upgradable upgrad in DataMaster.I.CurrentPlayer.PlayerCars)
            if (upgrad.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING))
                    return true;
        return false;
    }
}
