/*
 * Extends the pre-level panel for Dunsfold levels. After base.Start it fills in the distance, car
 * performance, car image and car name from DunsfoldLevelData, and sets the start panel's goal
 * text. At game over it only rewrites that text with the placement.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreScreenDunsfoldAction : GameUILoadingPanel
{
    private const string PLACEMENT_ID = "ID_PLACEMENT_TEXT_";
    
    [Header("Start pannel with the shitty red button")]
    public Text StartPanelText;

    [Header("Other pre screen stuff")]
    public Text CarPerformance;
    public Text CarName;
    public Image CarImage;
    public Text Distance;
    public string BurnoutStartText = "LEVEL_BURNOUT_GOAL_TEXT";
    public string BurnoutFinishText = "LEVEL_BURNOUT_PLACEMENT_TEXT_{0}";
	
	public override void Start()
    {
        base.Start();

        // When the scene's data is of another type, these fields keep their authored content.
        if(BaseLevelD != null && BaseLevelD is DunsfoldLevelData)
        {
            DunsfoldLevelData data = (DunsfoldLevelData)BaseLevelD;

            if(Distance) Distance.text = data.Distance.ToString();

            if(CarPerformance) CarPerformance.text = data.CarPerfromance.ToString();

            
            var c = Delegator.I.TryGetCarContainer().GetCar(data.CarID);
            if(CarImage) CarImage.sprite = Delegator.I.TryGetCarContainer().GetCarUnlockedImage(data.CarID);
            
            if(CarName && c != null) CarName.text = Translation.Translate(c.Data.CarName);
        }

        if(StartPanelText)
        StartPanelText.text = Translation.Translate(BurnoutStartText);
    }
    /// <summary>
    /// Unlike the base, this starts no delayed blocker: placement 2 looks up "ID_PLACEMENT_TEXT_2"
    /// and puts its translation into the {0} of the translated finish text.
    /// </summary>
    public override void OnShowGameOverBlockPanel(int placement)
    {
        if (StartPanelText)
        {
            string s = Translation.Translate(PLACEMENT_ID + placement);
            StartPanelText.text = string.Format(Translation.Translate(BurnoutFinishText),s);
        }
    }
}
