/// <summary>
/// Returns true as soon as any trick the current player owns is flagged UPGRADING, and false
/// otherwise.
/// </summary>
public class GarageTabTricks : GarageTabBase {


    public override bool CheckForUpgrades() {
        foreach (PlayerData.Upgradable trick in DataMaster.I.CurrentPlayer.OwnedTricks)
            if ( trick.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.UPGRADING))
                return true;
        return false;
    }
}
