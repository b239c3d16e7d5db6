/*
 * Serializable car definition with price, unlock requirements, base performance and an ordered
 * list of upgrade steps, each adding performance and costing gears, coins and time. Performance at
 * a given upgrade progress is the base plus the sum of every step up to and including that index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

 

[Serializable]
public class CarData : BaseData, IDataFolder, IVersioning
{
    [Serializable]
    public class CarUpgradeStep : UpgradeStepBase
    {
        public int Performance;


        public CarUpgradeStep()
        {

        }

        public CarUpgradeStep(int perf, int gearc, int coinc, UpgradeTime stepTime)
        {
            Performance = perf;
            GearUpgradeCost = gearc;
            CoinUpgradeCost = coinc;
            this.UpgradeTime = stepTime;
        }
    }

    const string D_PATH = "CARS";

    [Header("If 0, it will be auto-bought")]
    public int BuyPrice;

    public bool ComingSoon;
    public string Version = "1.0";
    public string CarName = "CAR NAME";

    [Header("Step = (Max - Base) / Steps")]
    public int BasePerformance = 100;
    public int TrophiesToUnlock = 3;

    public int UnlockPriority = 60;
    public int PreUnlockPrice = 10;

    public List<CarUpgradeStep> Upgrades = new List<CarUpgradeStep>
    {
        new CarUpgradeStep(20, 350, 25, new UpgradeTime(0, 0, 0, 15)),
        new CarUpgradeStep(15, 350, 25, new UpgradeTime(0, 0, 0, 30)),
        new CarUpgradeStep(10, 450, 25, new UpgradeTime(0, 0, 1,  0)),
        new CarUpgradeStep(5,  525, 25, new UpgradeTime(0, 0, 3, 10))
    };

    public CarData()
    {
        ID = "CAR_ID";
    }

    public int GetPerformance(int upgradeProgress)
    {
        // Progress outside 0 to Count - 1, e.g. -1 for no upgrades, gives BasePerformance; with
        // the defaults, progress 1 gives 100 + 20 + 15 = 135.
        if (-1 < upgradeProgress && upgradeProgress < Upgrades.Count)
        {
            int performance = BasePerformance;
            for (int i = 0; i <= upgradeProgress; i++)
            {
                performance += Upgrades[i].Performance;
            }
            return performance;
        }
        else
        {
            return BasePerformance;
        }
    }


    public int GetGearUpgradeCost(int upgradeProgress)
    {
        // No range check is made, so callers must pass an index within Upgrades.
        return Upgrades[upgradeProgress].GearUpgradeCost;
    }

    public string GetVersion()
    {
        return Version;
    }
    public string GetFolder()
    {
        return D_PATH;
    }
}
