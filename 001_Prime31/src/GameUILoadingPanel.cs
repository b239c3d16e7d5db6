/*
 * Drives the pre-level panel that sits between loading a level and letting the player act. Start
 * collects the current campaign node, the scene's level data and the difficulty. It fills in the
 * fuel cost, level name and medal icons, and subscribes to game-over, block-panel and after-ad
 * events on the Delegator singleton. StartRace hides the panel and runs waitAutoStart, which plays
 * music, calls the overridable startButtonPressedEvent, sends start analytics, waits out the delay
 * and any blocking tutorial, releases the player, and finally calls StartButtonPressed. On game
 * over, showBlockerDelayed greys the scene and brings the panel back with its animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameUILoadingPanel : MonoBehaviour
{
    [Header("Base variables")]
    public GameObject PreRacePanel;
    public GameObject SecondStartButton;
    public Text SceneResultText;
    public Animator RaceStartAnimator;
    public GameObject[] Medals;
    public Text GasCost;
    public Text LevelName;

    [Header("Race / Boat / Rocket / Garage etc")]
    public string PlayMusicAfterStart = "Race";    
    public float AutoStartDelay = 1f;
    
    private Vector3 targetScale = Vector3.one;
    /// <summary>
    /// Start always overwrites this before it reaches GasCost, with the difficulty's FuelCost cast
    /// to int, or with 3 when no difficulty is found.
    /// </summary>
    private int fuelCost = 2;

    public NodeData NodeD { get; set; }
    public Difficulty Diff { get; set; }
    public BaseLevelData BaseLevelD { get; set; }

    public virtual void Start()
    {
        NodeD = DataMaster.I.CurrentCampaign.CurrentNode;
        
        // Null when the Delegator has no current scene; PreScreenDunsfoldAction tests it before
        // casting.
        BaseLevelD = Delegator.I.CurrentScene == null ? null : Delegator.I.CurrentScene.GetLevelData();
        
        Diff = null;

        // Player input stays blocked until waitAndStartRace or waitAutoStart re-enables picking.
        Game.I.playerCanPick = false;
        
        // Without a node, Diff stays null and the fuel and medal code below falls back to its
        // defaults.
        if(NodeD)
        Diff = DataMaster.I.GetDifficulty(NodeD.LevelNumber);

        if(Diff != null)
        fuelCost = (int)Diff.FuelCost;
        else fuelCost = 3;
        
        // With a difficulty the label shows FuelCost as is; otherwise it shows the fallback of 3.
        if(GasCost != null && Diff != null)
        GasCost.text = Diff.FuelCost.ToString();
        else if(GasCost != null) GasCost.text = fuelCost.ToString();

        if(LevelName != null && NodeD != null)
        LevelName.text = string.Format(Translation.I.GetTranslation ( NodeD.LevelName ),NodeD.LevelNumber);
        
        if(Medals != null)
        {   
            int starCount = 0;
            
            // Without a node, starCount stays 0 and every medal is hidden.
            if(NodeD != null)
            starCount = Delegator.I.TryGetLevelStars(NodeD.LevelNumber);

            for (int i = 0; i < Medals.Length; i++)
            {
                 
                // The first starCount medals are shown: 2 stars with 3 medals turns on indices 0
                // and 1 and hides index 2.
                if(starCount > i)
                {
                    Medals[i].SetActive(true);
                }
                else
                {
                    Medals[i].SetActive(false);
                }
            }
        }

        // These handlers are removed again in OnDestroy, so the singleton keeps no handlers of a
        // destroyed panel.
        Delegator.I.OnGameStateChanged += OnGameOver;
        Delegator.I.OnCubeBlockPanelPlacement += OnShowGameOverBlockPanel;
        Delegator.I.OnStartRaceAfterAd += StartRace;

        if(RaceStartAnimator != null)
        RaceStartAnimator.SetBool("IsShown",false);

        // With only one unlocked level the race starts by itself, without waiting for a button.
        if (DataMaster.I.CurrentPlayer.UnlockedLevels.Count == 1)
        {
            StartCoroutine(waitAndStartRace());
        }
    }

    public void OnDestroy()
    {
        Delegator.I.OnGameStateChanged -= OnGameOver;
        Delegator.I.OnCubeBlockPanelPlacement -= OnShowGameOverBlockPanel;
        Delegator.I.OnStartRaceAfterAd -= StartRace;
    }

    System.Collections.IEnumerator waitAndStartRace()
    {
        // Hides the panel and animator for a frame, raises the loading screen, then shows them
        // again underneath it, so they are ready when it lifts.
        PreRacePanel.SetActive(false);
        if (RaceStartAnimator != null) RaceStartAnimator.gameObject.SetActive(false);
        yield return null;
        DataMaster.I.LoadingCanvas.EnableLoadingScreen();
        yield return null;
        PreRacePanel.SetActive(true);
        
        if (RaceStartAnimator != null)
        {
            RaceStartAnimator.gameObject.SetActive(true);
            RaceStartAnimator.SetBool("IsShown", false);
        }

        // A scaled-time wait; afterwards the loading screen goes, picking is allowed and the race
        // starts.
        yield return new WaitForSeconds(0.7f);
        DataMaster.I.LoadingCanvas.DisableLoadingScreen();
        Game.I.playerCanPick = true;
        StartRace();
    }

    public void GoToGarage()
    {
        TutorialManager.I.MovingToGarage();
        Delegator.I.TryLoadGarage();
    }

    public void StartButtonPressed()
    {
        // Waits one frame, then shows the After_Start tutorial message; waitAutoStart calls this
        // as its last step.
        StartCoroutine(waitAfterStartButtonPressed());
    }

    /// <summary>
    /// The base reports LoadingDone(true); PreScreenRobin and PreScreenTrackTor override this to
    /// pass false.
    /// </summary>
    protected virtual void startButtonPressedEvent()
    {
        Game.I.LoadingDone(true);
    }

    IEnumerator waitAfterStartButtonPressed()
    {
        yield return null;
        TutorialManager.I.ShowInGameTutorialMessage(TutorialEventTypes.After_Start, 0);
    }

	public void OnGameOver()
	{
		// Any other state change is ignored.
		if (Game.I.state == GameStates.GameOver)
		{
			ShowGameOverBlockPanel();
		}
    }

    public void ShowGameOverBlockPanel()
    {
        StartCoroutine(showBlockerDelayed());
    }

    IEnumerator showBlockerDelayed()
    {
        // Picking is cut at once; the grey overlay follows a frame later, and the panel returns
        // after one second.
        Game.I.playerCanPick = false;
        yield return null;
        Delegator.I.TrySetGrey(true);
        yield return new WaitForSeconds(1.0f);
        // As the first sibling it is drawn before its sibling UI elements, and so behind them.
        transform.SetAsFirstSibling();
        
        if(SecondStartButton != null)
        SecondStartButton.SetActive(false);

        if(RaceStartAnimator != null)
        RaceStartAnimator.SetBool("IsShown",true);
    }

    /// <summary>
    /// The placement argument is unused here; subclasses use it for their result text.
    /// </summary>
    public virtual void OnShowGameOverBlockPanel(int placement = 0)
    {
        ShowGameOverBlockPanel();
    }

    public void ReturnToMap()
    {
        TutorialManager.I.ResetSituation();
        // -1 marks no level selected, which makes RaceStartAnalytics skip its report.
        DataMaster.I.CurrentLevel = -1;

        Delegator.I.TryLoadMapScene();
    }

    public void TryStartRace()
    {
        // With enough fuel the race starts at once; otherwise the fuel shop opens with the level's
        // fuel cost.
        if (DataMaster.I.CheckGasForLevel(DataMaster.I.CurrentLevel))
        {
            StartRace();
        }
        else
        {
            ShopManager.I.OpenFuelShop(1, DataMaster.I.GetDifficulty(DataMaster.I.CurrentLevel).FuelCost);
        }
    }

    public void StartRace()
    {
        // Reached from TryStartRace, from the after-ad event and from waitAndStartRace.
        PreRacePanel.SetActive(false);        
        Delegator.I.TrySetInfoPanel(false);
        Delegator.I.RaceStartedSuccessfully();

        TutorialManager.I.ShowInGameTutorialMessage(TutorialEventTypes.Before_Start, 0);

        StartCoroutine(waitAutoStart());        
    }

    System.Collections.IEnumerator waitAutoStart()
    {
        yield return null;

        // One frame after StartRace, the music, the loading-done hook and the analytics all run
        // before the delay.
        MusicManager.I.PlayMusicByName(PlayMusicAfterStart);
        startButtonPressedEvent();

        RaceStartAnalytics();

        yield return new WaitForSeconds(AutoStartDelay);
        // After AutoStartDelay, keeps waiting frame by frame while a tutorial is blocking.
        while (TutorialManager.I.TutorialIsBlocking)
        {
            yield return null;
        }

        // Robin and TrackTor scenes only re-enable picking; other scenes get SetGo(true).
        if (Delegator.I.CurrentScene is RobinScene || Delegator.I.CurrentScene is TrackTorScene)
        {
            Game.I.playerCanPick = true;
        }
        else
	    {
        Game.I.SetGo(true);
        }

        Delegator.I.PreScreenStartEvents();
        StartButtonPressed();
    }

    public virtual void RaceStartAnalytics(int i = 0)
    {
       // Skipped when CurrentLevel is negative, such as the -1 set by ReturnToMap.
       if(DataMaster.I.CurrentLevel >= 0)
       {
           string        CampaignName = DataMaster.I.CurrentCampaign.Name;
           // Zero-padded to three digits: level 7 gives "Level_007".
           string        LevelName = string.Format("Level_{0:000}", DataMaster.I.CurrentLevel);
           

           MyAnalytics.LevelAnalytics.I.TrySetEventName("LevelStart:" + CampaignName);

           MyAnalytics.LevelAnalytics.I.TrySetData("InstalledDaysAgo:" + LevelName, (float)MyAnalytics.GameAnalytics.I.TryGetRealTime().TotalDays);
           MyAnalytics.LevelAnalytics.I.TrySetData("AppRunTimeMinutes:" + LevelName, MyAnalytics.GameAnalytics.I.TryGetTotalGameTime().TotalSeconds);

           // Looks up this level's unlock entry in the current campaign; a new LevelUnlock stands
           // in when none matches.
           var LevelData = DataMaster.I.CurrentPlayer.UnlockedLevels.Find((PlayerData.LevelUnlock obj) => 
               {
                   return obj.LevelNumber == DataMaster.I.CurrentLevel && obj.CampaignID == DataMaster.I.CurrentCampaign.ID;
               });

           MyAnalytics.LevelAnalytics.I.TrySetData("CarPerf:" + LevelName, i);

           if (LevelData == null)
           {
               LevelData = new PlayerData.LevelUnlock(CampaignName, DataMaster.I.CurrentLevel);
           }

           // FirstTime is set and saved on the first start, so the FirstRun values go out once for
           // each stored entry.
           if (!LevelData.FirstTime)
           {
               LevelData.FirstTime = true;
               DataMaster.I.CurrentPlayer.Save(false);

               MyAnalytics.LevelAnalytics.I.TrySetData("FirstRunInstalledDaysAgo:" + LevelName, MyAnalytics.GameAnalytics.I.TryGetRealTime().TotalDays);
               MyAnalytics.LevelAnalytics.I.TrySetData("FirstRunAppRunTimeMinutes:" + LevelName, MyAnalytics.GameAnalytics.I.TryGetTotalGameTime().TotalSeconds);
               MyAnalytics.LevelAnalytics.I.TrySetData("FirstRunCarPerf:" + LevelName, i);
               MyAnalytics.LevelAnalytics.I.TrySetData("FirstRunStarsEarned:" + LevelName, DataMaster.I.CurrentPlayer.Trophies);
           }

           // Sends the collected data, then starts the play timer for this attempt.
           MyAnalytics.LevelAnalytics.I.TrySendToAnalytics();
           MyAnalytics.LevelAnalytics.I.StartPlayTimer();
       }
    }
}
