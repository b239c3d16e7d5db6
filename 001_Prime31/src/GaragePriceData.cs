/*
 * Editable asset holding two AnimationCurves, one for general upgrades and one for cars.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New CarControllerData.asset", menuName = "Garage/Price Curves")]
public class GaragePriceData :  ScriptableObject{
    public AnimationCurve GeneralsRushUpgradeCostOverTime;
    public AnimationCurve CarsRushUpgradeCostOverTime;

}
