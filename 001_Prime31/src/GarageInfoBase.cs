/*
 * Base for garage info panels: it keeps the last selected object ID and draws an upgrade progress
 * bar. On enable it sends the stored DefaultSelectionID again and then listens for new selections
 * to update it. Start also sends it once more one frame later if the object is active.
 * CalculateProgressBar turns an IUpgradeBar's values into three fractions of the bar range and
 * hands them to UpgradeBar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GarageInfoBase : MonoBehaviour {

    public Button UpgradeButton;
    public Button BuyButton;
    public Button RushButton;
    public RectTransform PriceObject;
    public GameObject CoinIcon;
    public GameObject GearIcon;
    public Text Cost;

    public UIUpgradeBar UpgradeBar;

    public TimedProgressBar TimedProgressBar;


    public string DefaultSelectionID = string.Empty;


    public PlayerData.Upgradable Object { get;set; }

    public RushCostChecker checker;

    protected virtual void Start(){
        if(gameObject.activeSelf){
            StartCoroutine(frameAfterStart());
        }
    }
    System.Collections.IEnumerator frameAfterStart(){
        // Resumes on the next frame, after the other Start calls of this frame have run.
        yield return null;
        Delegator.I.ObjectSelected(DefaultSelectionID);
    }
    protected virtual void OnEnable(){
        // The broadcast happens before the subscription, so this panel's own handler misses it.
        Delegator.I.ObjectSelected(DefaultSelectionID);
        Delegator.I.OnObjectSelected += onSelectionChanged;
    }

    protected virtual void OnDisable() {
        Delegator.I.OnObjectSelected -= onSelectionChanged;
    }
    void onSelectionChanged(string id) {
        // The stored ID is what OnEnable sends out again the next time the panel is shown.
        DefaultSelectionID = id;
    }

    protected void CalculateProgressBar(IUpgradeBar upgrade) {
        if (upgrade == null) {
            UpgradeBar.gameObject.SetActive(false);
            return;
        }
        float rawval       = upgrade.GetBarCurrentValue();
        // All values are shifted by the base offset so 0 is the bar's start, e.g. current 30,
        // offset 10, max 110 gives 20/100 = 0.2.
        float adjustedCurr = rawval - upgrade.GetBarBaseOffset();
        float adjustedMax  = upgrade.GetBarMaxValue() - upgrade.GetBarBaseOffset();
        float percentage   = adjustedCurr / adjustedMax;

        bool isMaxed      = (Object.UpgradeStep >= Object.MaxUpgrades());
        float offsetSize  = 0;
        float upgradeSize = 0;
        // Relative steps: offsetSize adds the next step if the object is bought and not maxed, and
        // upgradeSize adds all remaining steps, e.g. current 20, max 100, remaining steps 5 and 10
        // give 0.25 and 0.35.
        if(!upgrade.IsAbsolutes())
        {
            if(Object.ConditionCheck(PlayerData.Upgradable.OC_STATE_FLAGS.BOUGHT))
                offsetSize = (adjustedCurr + (isMaxed ? 0 : upgrade.GetBarStepValue(Object.UpgradeStep)))
                            / adjustedMax;
            else
                offsetSize = (adjustedCurr ) / adjustedMax;


            float statusSize = 0f;
            for(int i = Object.UpgradeStep; i < Object.MaxUpgrades();++i)
                statusSize += upgrade.GetBarStepValue( i );

            upgradeSize= (adjustedCurr + statusSize) / adjustedMax;
        } else {
            // Absolute steps: the step value is a bar position, so only the base offset is
            // removed; when maxed, offsetSize stays 0 and upgradeSize is the full bar.
            if(!isMaxed)
                offsetSize = 
                    (upgrade.GetBarStepValue(Object.UpgradeStep) 
                     - upgrade.GetBarBaseOffset())
                    / adjustedMax;
            upgradeSize = 1;
        }

        UpgradeBar.ChangeValues(percentage,offsetSize,upgradeSize);

    }
}
