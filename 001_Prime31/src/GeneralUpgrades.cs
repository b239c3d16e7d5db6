using System.Collections.Generic;
using UnityEngine;

public class GeneralUpgrades : MonoBehaviour
{
    #region Variables

    private static GeneralUpgrades _instance;

    [Header("Maxfuel")]
    public Sprite FuelSprite;
    public Sprite FuelIcon;

    [Header("Fuel Fillrate aesthetics")]
    public Sprite FuelFillrateSprite;
    public Sprite FuelFillrateIcon;

    public string FuelBuyPopupTitle = "ID_FUEL_BUY_CONFIRM";
    public string FuelRushPopupTitle = "ID_FUEL_RUSH_CONFIRM";
    public string FuelUpgradePopupTitle = "ID_FUEL_UPGRADE_CONFIRM";
    public string FuelName = "ID_FUEL_UPGRADE_NAME";
    public string FuelDescription = "ID_FUEL_UPGRADE_DESCRIPTION";
    public string FuelUpgradeDone = "GARAGE_NOTIFICATION_UPGRADE_COMPLETE_DESCRIPTION_FUEL_TANK";
    public string FuelStepFormatting = "+{0}";

    [Header("Progress bar vars")]
    public int AbsoluteMaxFuel = 30;
    public int BaseOffset = 5;
    public List<FuelUpgradeStep> FuelUpgradeSteps = new List<FuelUpgradeStep>();

    public string FuelFillrateBuyPopupTitle = "ID_FUEL_FILLRATE_BUY_CONFIRM";
    public string FuelFillrateRushPopupTitle = "ID_FUEL_FILLRATE_RUSH_CONFIRM";
    public string FuelFillrateUpgradePopupTitle = "ID_FUEL_FILLRATE_UPGRADE_CONFIRM";
    public string FuelFillrateName = "ID_FUEL_FILLRATE_UPGRADE_NAME";
    public string FuelFillrateDescription = "ID_FUEL_FILLRATE_UPGRADE_DESCRIPTION";
    public string FuelFillrateUpgradeDone = "GARAGE_NOTIFICATION_UPGRADE_COMPLETE_DESCRIPTION_FUEL_FILLRATE";
    public string FuelFillStepFormatting = "-{0}s";
    
    [Header("Maximum value for the upgrade bar in the garage.")]
    public int FallBackFillRate = 300;
    public int FillRateUpgradeBarMaxValue = 240;

    [Header("Minimum value for the upgrade bar in the garage.")]
    public int BaseFillRateOffset = 60;
    /// <summary>
    /// Each step's GenericValue is read from data saved under the former name AdditiveFuel as well,
    /// so older serialized steps still load their value.
    /// </summary>
    public List<FuelUpgradeStep> FuelFillrateUpgradeSteps = new List<FuelUpgradeStep>();

    #endregion
    #region Properties

    public static GeneralUpgrades I
    {
        get { return _instance; }
        // The public setter lets other code replace or clear the instance that Awake stored.
        set { _instance = value; }
    }

    #endregion
    #region Methods

    void Awake()
    {
        _instance = this;
    }
    
    #endregion
}
