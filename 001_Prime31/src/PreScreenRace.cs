/*
 * Extends the pre-level panel for race levels. After base.Start it reads RaceLevelData from the
 * scene to show the distance and the placement needed to qualify. It then shows the selected car's
 * image, name and performance against the difficulty's recommended performance, and raises a
 * warning when the car falls short. At game over it runs the base blocker and turns the second
 * qualify text into the finished placement.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreScreenRace : GameUILoadingPanel
{
    public Text Distance;    
    public Text QualifyRequirement;
    public Text QualifyRequirement2;
    public Text RecommendedRacePerformanceText;
    public GameObject PerformanceWarningItem;
    public Image CarImageSprite;
    public Text CarNameText;
    public Text CarPerformanceText;
    public GameObject MapButton;

    [Header("Race specific variables")]
    public string DistanceID = "PRE_RACE_DISTANCE{0}";
    public string QualifyID = "PRE_RACE_QUALIFY{0}";
    public string PostResultID = "LEVEL_RACE_PLACEMENT_TEXT_{0}";
    public string RecommendedRacePerformanceTextID = "LEVEL_RECOMMENDED_PERFORMANCE_{0}";
    public string CarPerformanceText_ID = "LEVEL_RACE_CAR_PERFORMANCE_TEXT_{0}";

    public override void Start()
    {
        base.Start();
        
        // Any other data type leaves the texts untouched and logs a warning.
        if (Delegator.I.CurrentScene && Delegator.I.CurrentScene.GetData() is RaceLevelData)
        {
            RaceLevelData raceData = (Delegator.I.CurrentScene.GetData() as RaceLevelData);

            if (Distance != null)
            {
                // A DataMaster setting chooses whether the distance is given as the number of
                // moves or as the race length.
                if(DataMaster.I.CountMovesInsteadOrbs)
                Distance.text = string.Format(Translation.I.GetTranslation(DistanceID), raceData.RaceMoves);
                else
                Distance.text = string.Format(Translation.I.GetTranslation(DistanceID), raceData.RaceLength);
            }

            if (QualifyRequirement != null)
            {
            // The placement number is appended to "ID_PLACEMENT_TEXT_" and translated, then placed
            // into the qualify text; the second label gets a copy.
            QualifyRequirement.text = string.Format(Translation.I.GetTranslation(QualifyID), Translation.Translate("ID_PLACEMENT_TEXT_"+DataMaster.I.PlacementToQualify()));
                if(QualifyRequirement2 != null)
                QualifyRequirement2.text = QualifyRequirement.text;
            }

            Car c = Delegator.I.TryGetCarContainer().GetCar(DataMaster.I.CurrentPlayer.SelectedCarID);

            if(c != null)
            {
                if(CarImageSprite != null)
                CarImageSprite.sprite = c.CarUnlockedImage != null ? c.CarUnlockedImage : Delegator.I.TryGetCarContainer().FallBackUnlocked;

                if(CarNameText != null)
                CarNameText.text = Translation.Translate(c.Data.CarName);

                if(CarPerformanceText != null)
                CarPerformanceText.text = string.Format(Translation.Translate(CarPerformanceText_ID), DataMaster.I.GetCarPerformance());

                int rec_perf = DataMaster.I.GetDifficulty(DataMaster.I.CurrentCampaign.CurrentNode.LevelNumber).RecommendedPerformance;

                if(RecommendedRacePerformanceText != null)
                RecommendedRacePerformanceText.text = string.Format(Translation.Translate(RecommendedRacePerformanceTextID), rec_perf);

                // The warning shows only when the recommendation exceeds the car's performance:
                // 120 against 100 shows it, while 100 against 100 hides it.
                if(PerformanceWarningItem != null)
                if(rec_perf <= DataMaster.I.GetCarPerformance())
                {
                    PerformanceWarningItem.SetActive(false);
                }
                else
                {
                    PerformanceWarningItem.SetActive(true);
                }
            }
            else
            {
                Debug.Log("Car not found.. Guess null string?");
            }
        }
        else
        {
		    Debug.LogWarning("The data provided was not race data.");
        }

        // The map button stays hidden until the basic tutorial is over.
        if(MapButton != null && !TutorialManager.I.BasicTutorialIsOver())
        {
            MapButton.SetActive(false);
        }
    }
    public override void OnShowGameOverBlockPanel(int placement)
    {
        // Called with the default placement, since the base ignores the argument.
        base.OnShowGameOverBlockPanel();
        if(QualifyRequirement2 != null)
        {
            // -1 clears the label; any other value shows the scene's own result position rather
            // than the argument.
            if(placement != -1)
            {
                QualifyRequirement2.text = string.Format(Translation.Translate(PostResultID), Translation.Translate("ID_PLACEMENT_TEXT_" + Delegator.I.CurrentScene.GetResultPosition()));
            }
            else
            {
                QualifyRequirement2.text = string.Empty;
            }
        }        
    }

	public override void RaceStartAnalytics(int i = 0)
	{
		// Passes the current car performance, so the CarPerf entries carry a real value instead of
		// 0.
		base.RaceStartAnalytics(DataMaster.I.GetCarPerformance());
	}
}
