/*
 * Drives the post-level result screen. SetResults takes a PostResultData and sets up the
 * objective, restart and return controls, the result text, sounds and animations. It then records
 * the player's coin and gear totals, starts PlayerMedals and saves the player. PlayerMedals
 * reveals the stars, may wait on a share popup, and then runs Rewarding, which plays one
 * BasicReward per reward in sequence. Each BasicReward scales a rect up, launches a particle
 * flight toward the HUD counter through StartShuriken, counts its Text up with FluidOverTime, and
 * scales the rect back. Mode subclasses override SetResults and Rewarding for their own data
 * types, while Restart, NextRace and Map leave the screen through Delegator calls.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ResultHandler : MonoBehaviour {
	//General info
    [SoundGroup]
	public string	ScoreCounter			= "score_counter_01";
    [SoundGroup]
    public string FailedSound;
    [SoundGroup]
    public string SuccessSound;
	[Header("ResultHandler.cs")]
    public GameObject RestartButton;
    public float	FadeOutTime             = .25f;
    public Text LevelName;
    public Text RestartFuelCost;
    public Text NextLevelFuelCost;
    public Text GearsEarned;
    public Text CoinsEarned;   
	public Text		ReturnButton;
	public GameObject[]	Medals;
	public GameObject	BasicObjectiveComplete;
	public GameObject	BasicObjectiveFailure;
	
	//Common for all modes
	[Header("Common Result Translations")]
	public Text		ResultText;
    /// <summary>
    /// Translation ids for ResultText: Perfect replaces the whole line at three or more medals;
    /// otherwise Result is formatted with the translated Success or Failure id as its {0}.
    /// </summary>
    public string   Perfect = "POST_RESULT_GENERIC_RESULT_PERFECT";
    public String   Success = "ID_SUCCESS";
    public String   Failure = "ID_FAILURE";
    public String   Result  = "ID_COMPLETE {0}";
	public string   ReturnButtonTextID         = "GENERIC_BUTTON_CONTINUE_TEXT";
    public string   ReturnButtonBackTextID      = "GENERIC_BUTTON_BACK_TEXT";
    /// <summary>
    /// Composite format with a single {0} slot that receives the running reward count, starting
    /// from 0 in BasicReward.
    /// </summary>
    public string   RewardFormat;

	//For fancy reward effects
	[Header("For fancy reward effects")]
	public Vector3		TargetScale		    = Vector3.one;
	public float		ScalingTime		    = 1f;

	/// <summary>
	/// With the defaults, TryGiveValue starts counter scaling after 1.5 - 1 = 0.5 s and the
	/// particle emitter after 1.5 + 1 = 2.5 s.
	/// </summary>
	public float RewardWaitBeforeStart = 1.5f;
	/// <summary>
	/// Target length of one count-up in FluidOverTime, which turns it into a step time and an
	/// amount per step.
	/// </summary>
	public float RewardDuration = 2f;
	/// <summary>
	/// Wait before each newly earned star appears; stars earned before this result show at once.
	/// </summary>
	public float		StarObjectActivationDelay	= 1f;
	public float		SharePopupActivationDelay	= .5f;
    public float StarTransitionDelayToRewards = 1f;

	//Base Rewarding rects
	[Header("Base Rewarding rects")]
	public RectTransform GearRewardRect;
	public RectTransform CoinRewardRect;

    /// <summary>
    /// Data from the last SetResults call, read by the base Rewarding.
    /// </summary>
    private PostResultData results;
    /// <summary>
    /// levelStars is the star count stored for the current level, and treshold is
    /// LastStarsBeforeResult. PlayerMedals shows levelStars medals and animates only those at index
    /// treshold or above.
    /// </summary>
    private int levelStars;
    private int treshold;

    /// <summary>
    /// Captured in SetResults before the reward coroutine starts; subclass Rewarding passes them,
    /// plus earlier rewards, as the owned amount for each BasicReward.
    /// </summary>
    public int CoinsBefore { get; set; } 
    public int GearsBefore { get; set; } 

	/// <summary>
	/// Overwritten from UICounterHandler.infoDisplay on every GetRewardData call, so an inspector
	/// value does not persist.
	/// </summary>
	public GameUIInformationDisplay infoDisplay;

    /// <summary>
    /// Null info is ignored; otherwise UIHelper may store a cleanup callback in onDisable through
    /// the ref argument.
    /// </summary>
    public void OnFailureSetTip(FailureInfo info) {
        if (info != null) {
            UIHelper.SetFailureTip(info, ref onDisable);
        }
    }

    /// <summary>
    /// Invoked and cleared on disable or on destroy, so a stored callback runs only once.
    /// </summary>
    private Delegator.Action onDisable;
    void OnDisable() {
        if (onDisable != null) {
            onDisable();
            onDisable = null;
        }
    }

    void OnDestroy() {
        if (onDisable != null) {
            onDisable();
            onDisable = null;
        }
    }

    /// <summary>
    /// One particle reward flight: shuriken names the effect, origin is the reward Text object set
    /// by StartShuriken, target is the HUD counter, and amount is the value handed to the emitter.
    /// </summary>
    public class RewardData {
        public GameObject target;
        public GameObject origin;
        public String shuriken;
        public Rewards reward;
        public int amount;
    }

	public enum Rewards {
		Coin,
		Gear
	}

    //Various results for showcasing the possible
    public class PostResultData {
		/// <summary>
		/// MedalEarner of 3 or more selects the perfect text, while 0 keeps the restart button.
		/// Position below 4 marks the basic objective complete.
		/// </summary>
		public bool			RaceComplete;
		public int			CoinsCollected;
		public int			GearsEarned;
		public int			MedalEarner;
        public int Position;

        /// <summary>
        /// Lets RaceResultData assign every field itself instead of chaining to the five-argument
        /// constructor.
        /// </summary>
        public PostResultData() {
		}

		public PostResultData(int medal, int coins, int gears, int position, bool complete) {
			MedalEarner		= medal;
			CoinsCollected	= coins;
			GearsEarned		= gears;
			RaceComplete	= complete;
            Position = position;
		}
	}

	/// <summary>
	/// Adds distance and bail statistics; ResultHandlerBoat pays BailReward as an extra gear
	/// reward.
	/// </summary>
	public class BoatResultData:PostResultData {
		public int		DistanceTraveled;
		public int		BailingsDone;
		public int		BailReward;

		public BoatResultData(int medal, int coins, int gears, int position, bool complete, int travelDistance, int bailCount, int bailReward) : base(medal, coins, gears, position, complete) {
			DistanceTraveled	= travelDistance;
			BailingsDone		= bailCount;
			BailReward			= bailReward;
		}
	}

	/// <summary>
	/// Adds distance and thrust statistics and a thrust reward on top of the base result.
	/// </summary>
	public class RobinResultData:PostResultData {
		public int		DistanceTraveled;
		public int		ThrustCount;
		public int		ThrustReward;

		public RobinResultData(int medal, int coins, int gears, int position, bool complete, int travelDistance, int thrustCount, int thrustReward) : base(medal, coins, gears, position, complete) {
			DistanceTraveled	= travelDistance;
			ThrustCount			= thrustCount;
			ThrustReward		= thrustReward;
		}
	}

	/// <summary>
	/// Time is the race duration in seconds, formatted by ResultHandlerDunsfold; LongestChainReward
	/// is paid as extra gears.
	/// </summary>
	public class DunsfoldResultData:PostResultData {
        public int LongestChain;
        public int LongestChainReward;
		public float Time;

		public DunsfoldResultData(int medal, int coins, int gears, int position, bool complete, float raceDuration, int longestChain, int chainReward) : base(medal, coins, gears, position, complete)  {
			Time				= raceDuration;
			LongestChain		= longestChain;
			LongestChainReward	= chainReward;
		}
	}

	/// <summary>
	/// Same fields and constructor argument order as DunsfoldResultData.
	/// </summary>
	public class TrackTorResultData:PostResultData {	
		public int LongestChain;
		public int LongestChainReward;
		public float Time;
				
		public TrackTorResultData(int medal, int coins, int gears, int position, bool complete, float raceDuration, int longestChain, int chainReward) : base(medal, coins, gears, position, complete) {
			Time				= raceDuration;
			LongestChain		= longestChain;
			LongestChainReward	= chainReward;
		}
	}

    /// <summary>
    /// Defers to the virtual Rewarding, so subclasses change the reward sequence by overriding
    /// Rewarding alone.
    /// </summary>
    public IEnumerator RewardPlayer()
    {
        yield return Rewarding();
    }

    //Pop the first star, then continue on, then pop the rest.
    IEnumerator PlayerMedals() {
        // Example with treshold 1, levelStars 3 and three medals: medal 0 appears instantly, then
        // medals 1 and 2 each appear after a StarObjectActivationDelay wait with their Animator
        // enabled. Medals at or past levelStars are hidden.
        if (Medals != null) {
            for (int i = 0; i < Medals.Length; i++) {
                if (levelStars > i) {
                    if (treshold <= i) {
                        yield return new WaitForSeconds(StarObjectActivationDelay);
                        Medals[i].SetActive(true);
                        Animator anmr = Medals[i].GetComponent<Animator>();
                        if(anmr)
                            anmr.enabled = true;
                    }
                    else
                        Medals[i].SetActive(true);
                } else {
                    Medals[i].SetActive(false);
                }
            }
        }

        // If ShowFbShare returns true, the coroutine holds until FbPopupUI.I becomes null, so
        // rewards start only after the popup closes.
        yield return new WaitForSeconds(SharePopupActivationDelay);
		//Facebook post
		if(WebShare.I.ShowFbShare(Medals.Length >= levelStars)) 
			yield return new WaitUntil(() => FbPopupUI.I == null);

        yield return RewardPlayer();
    }

    /// <summary>
    /// Gears then coins, each BasicReward finishing before the next starts. Owned amounts come
    /// straight from Delegator here, whereas subclasses use the totals captured in SetResults.
    /// </summary>
    public virtual IEnumerator Rewarding() {
		yield return BasicReward(GearRewardRect, GearsEarned, Delegator.I.UpdateCurrencyText,results.GearsEarned, Delegator.I.GetCurrency(), Rewards.Gear);
        yield return BasicReward(CoinRewardRect, CoinsEarned, Delegator.I.UpdateCoinText, results.CoinsCollected, Delegator.I.GetCoins(), Rewards.Coin);
    }

    /// <summary>
    /// Ignores a null origin or null data; otherwise records the origin and dispatches to the coin
    /// or gear path by reward type.
    /// </summary>
    void StartShuriken(GameObject aOrigin, RewardData aRewardData) {
        if(aOrigin != null && aRewardData != null) {
            aRewardData.origin = aOrigin;
            switch(aRewardData.reward) {
                case Rewards.Coin:
                    GiveCoins(aRewardData);
                    break;
                case Rewards.Gear:
                    GiveGears(aRewardData);
                    break;
            }
        }        
    }

    /// <summary>
    /// Does nothing when no effect named by shuriken is found. The counter starter is subscribed
    /// before TryGiveValue starts the emitter, so the first particle-amount change can start the
    /// HUD coin counter.
    /// </summary>
    public void GiveCoins(RewardData aRewardData) {
        if(UIParticleHandler.I.FindShuriken(aRewardData.shuriken)) {
            ParticleController controller;
            UICounterHandler.Counter counter = UICounterHandler.Counter.Coin;
            UIParticleHandler.I.InitShuriken(aRewardData.shuriken, "Main Camera", out controller);
            controller.OnParticleAmountChanged += StartCoinCounter;
            TryGiveValue(aRewardData, counter, controller);
        }
    }

    public void GiveGears(RewardData aRewardData) {
        if(UIParticleHandler.I.FindShuriken(aRewardData.shuriken)) {
            ParticleController controller;
            UICounterHandler.Counter counter = UICounterHandler.Counter.Gear;
            UIParticleHandler.I.InitShuriken(aRewardData.shuriken, "Main Camera", out controller);
            controller.OnParticleAmountChanged += StartGearCounter;
            TryGiveValue(aRewardData, counter, controller);
        }
    }

    /// <summary>
    /// Returns false only on null data or a null controller. Counter scaling and emitter start are
    /// offset by StarTransitionDelayToRewards on either side of RewardWaitBeforeStart. TargetAmount
    /// is set to the reward amount, and the counter starters later read it back.
    /// </summary>
    bool TryGiveValue(RewardData aRewardData, UICounterHandler.Counter aCounter, ParticleController aParticleController) {
        if(aRewardData != null && aParticleController != null) {
            aParticleController.SetTargetLocalPosition(aRewardData.target.transform.position);
            aParticleController.SetOriginLocalPosition(aRewardData.origin.transform.position);
            UICounterHandler.I.StartScaling(aCounter, RewardWaitBeforeStart - StarTransitionDelayToRewards );
            aParticleController.StartEmiter(RewardWaitBeforeStart + StarTransitionDelayToRewards, 10f, true);
            aParticleController.TargetAmount = aRewardData.amount;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unsubscribes itself first, so only the first amount change starts the counter, using the
    /// controller's TargetAmount as the count.
    /// </summary>
    void StartCoinCounter(ParticleController aController) {
        aController.OnParticleAmountChanged -= StartCoinCounter;
        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Coin, aController.TargetAmount, 0f);
    }

    void StartGearCounter(ParticleController aController) {
        aController.OnParticleAmountChanged -= StartGearCounter;
        UICounterHandler.I.StartCounter(UICounterHandler.Counter.Gear, aController.TargetAmount, 0f);
    }

    /// <summary>
    /// Returns false with null data when no info display exists or nothing was earned, so a zero
    /// reward plays no particles. Each reward type picks its own effect name and matching HUD
    /// target.
    /// </summary>
    bool GetRewardData(Rewards aReward, int aEarned, out RewardData oRewardData) {
        oRewardData = null;

		infoDisplay = UICounterHandler.infoDisplay;
        if (infoDisplay != null && aEarned > 0) {
            switch (aReward) {
                case Rewards.Coin:
                oRewardData = new RewardData();
                oRewardData.shuriken    = "COIN_MISSION_REWARD";
                oRewardData.target      = infoDisplay.coinTarget.gameObject;
                oRewardData.amount      = aEarned;
                oRewardData.reward      = aReward;
                break;
                case Rewards.Gear:
                oRewardData = new RewardData();
                oRewardData.shuriken    = "GEAR_MISSION_REWARD";
                oRewardData.target      = infoDisplay.gearTarget.gameObject;
                oRewardData.amount      = aEarned;
                oRewardData.reward      = aReward;
                break;
            }

        }
        return oRewardData != null;
    }

	/// <summary>
	/// Resets the Text to 0 and starts the particle flight from that Text when there is something
	/// to give. It then scales the target up, counts, and scales back. Unscaled time keeps the
	/// scaling moving while Time.timeScale is 0.
	/// </summary>
	public virtual IEnumerator BasicReward(RectTransform target, Text text, Delegator.Action<int> uiUpdate, int earned, int owned, Rewards reward) {
		
        text.text = String.Format(RewardFormat, 0);
        RewardData rewardData;
        if(GetRewardData(reward, earned, out rewardData))
            StartShuriken(text.gameObject, rewardData);

        float			st              = 0f;
        Vector3			originalScale   = target.localScale;

		while (st < ScalingTime) {
			target.localScale = Vector3.Lerp(originalScale, TargetScale, st / ScalingTime);
			st += Time.unscaledDeltaTime;

			yield return null;
		}

        yield return FluidOverTime(earned, text, uiUpdate, owned);
        
        st = 0f;
		while (st < ScalingTime) {
			target.localScale = Vector3.Lerp(TargetScale, originalScale, st / ScalingTime);
			st += Time.unscaledDeltaTime;

			yield return null;
		}

		// The last lerp step stops short of t = 1, so the original scale is set exactly.
		target.localScale = originalScale;
	}

    /// <summary>
    /// Step time is RewardDuration split over the reward, never below 0.016666668 s. Each step adds
    /// round(step * resultVal), at least 1, capped so the total lands exactly on resultVal.
    /// Example: 500 earned gives a 0.0167 s step and 8 per step, so 62 steps reach 496 and a final
    /// step adds 4. Zero earned skips the loop.
    /// </summary>
    IEnumerator FluidOverTime(int resultVal, Text text, Delegator.Action<int> action, int baseVal) {
        float step = RewardDuration / Mathf.Max(resultVal, 1);
        step = Mathf.Max(.016666668f, step);
        int totalGears = resultVal;
        int earnedSoFar = 0;
        int amountPerStep = Mathf.Max(1, Mathf.RoundToInt(step * resultVal));
        while(earnedSoFar < resultVal) {
			if (earnedSoFar < resultVal) {
				if (totalGears<=earnedSoFar+amountPerStep)
					amountPerStep = totalGears-earnedSoFar;
				earnedSoFar+=amountPerStep;

				text.text = string.Format(RewardFormat, earnedSoFar);
                MasterAudio.PlaySound(ScoreCounter);
            }
            yield return new WaitForSeconds(step);
        }
    }

    /// <summary>
    /// results, levelStars and treshold must be set before PlayerMedals starts; subclasses fill
    /// their own fields before calling this.
    /// </summary>
    public virtual void SetResults(PostResultData d) {
		// The basic objective counts as complete for any Position below 4.
		if (BasicObjectiveComplete)
			BasicObjectiveComplete.SetActive(4 > d.Position);
		if (BasicObjectiveFailure)
			BasicObjectiveFailure.SetActive(!BasicObjectiveComplete.activeSelf);

		//Medal set up
		for (int i = 0; i < Medals.Length; i++)
			Medals[i].SetActive(false);

        // When testNext is true, the restart button stays and gets click listeners picked by the
        // medal and objective test. Otherwise that test only decides visibility: zero medals, or
        // enabled but unfinished additional objectives, show the button.
        if (testNext) {
            Button button = RestartButton.GetComponent<Button>();
            if(button)
            {
                if (AdditionalObjectives.Enabled)
                {           
                    if (d.MedalEarner == 0 || !AdditionalObjectives.IsCompleted)
                        button.onClick.AddListener(Restart);
                    else
                        button.onClick.AddListener(NextRace);

                }
                else
                {
                    if (d.MedalEarner == 0)
                        button.onClick.AddListener(Restart);
                    else
                        button.onClick.AddListener(NextRace);
                }
                button.onClick.AddListener(NextRace);
            }
            
        }
        else if (AdditionalObjectives.Enabled)
            RestartButton.SetActive(d.MedalEarner == 0 || !AdditionalObjectives.IsCompleted);
        else
            RestartButton.SetActive(0 == d.MedalEarner);

        #region Results

        results = d;
        levelStars = DataMaster.I.GetStars(DataMaster.I.CurrentLevel);
        treshold = DataMaster.I.LastStarsBeforeResult;

        if(LevelName)
        {
            NodeData test = DataMaster.I.CurrentCampaign.CurrentNode;
            // Title is the translated level-name format with the node's LevelNumber as {0}.
            LevelName.text = string.Format(Translation.I.GetTranslation(test.LevelName), test.LevelNumber);
        }

        if(d.RaceComplete && AdditionalObjectives.IsCompleted)
            MasterAudio.PlaySound(SuccessSound);
        else
            MasterAudio.PlaySound(FailedSound);
            

        if (ResultText)
        {
            if (results.MedalEarner >= 3)
                ResultText.text = Translation.Translate(Perfect);
            else
                ResultText.text = string.Format(Translation.Translate(Result), Translation.Translate(d.RaceComplete ? Success : Failure));
     
            // Only one of the two animations is enabled: the return button's when more medals than
            // treshold were earned, the restart fuel cost's otherwise.
            Animation a = ReturnButton.transform.parent.GetComponent<Animation>();
            if (a != null)
                a.enabled = (results.MedalEarner  > treshold);

            a = null;
            if (RestartFuelCost != null)
                a = RestartFuelCost.transform.parent.parent.GetComponent<Animation>();

            if (a != null)
                a.enabled = (results.MedalEarner  <= treshold);

            // Runs after the text is chosen, so unfinished additional objectives override even a
            // perfect result with the failure line.
            if (AdditionalObjectives.Enabled && !AdditionalObjectives.IsCompleted)
                ResultText.text = string.Format(Translation.Translate(Result), Translation.Translate(Failure));
        }

        if (AdditionalObjectives.Enabled)
            SetReturtButtonTextOnSuccess(d.RaceComplete && AdditionalObjectives.IsCompleted);
        else
            SetReturtButtonTextOnSuccess(d.RaceComplete);
        
		if (RestartFuelCost)
			RestartFuelCost.text	= DataMaster.I.GetFuelCost().ToString();

        // Captured before PlayerMedals starts, so subclass Rewarding counts from the totals before
        // this reward.
        CoinsBefore = Delegator.I.GetCoins();
        GearsBefore = Delegator.I.GetCurrency();

        StartCoroutine(PlayerMedals());

		// StartCoroutine has already run PlayerMedals up to its first yield before this save.
		DataMaster.I.SavePlayer(false);
		#endregion
    }

    public void Map() {
        // With fewer than 3 unlocked levels the map is skipped and the next race loaded instead.
        if (DataMaster.I.CurrentPlayer.UnlockedLevels.Count < 3)
            StartCoroutine(nextRace());
        else {
            // Destroy takes effect at the end of the frame, so the map load below still runs.
            cleanMyself();
            Delegator.I.TryLoadMapScene(true, DataMaster.I.CurrentLevel);
        }
    }


    /// <summary>
    /// Shows the back text whenever testNext is set or the result failed, and the continue text
    /// only on success.
    /// </summary>
    public void SetReturtButtonTextOnSuccess(bool wasSuccess)
    {
        if (ReturnButton != null)
        {
            if (testNext)
                ReturnButton.text = Translation.Translate(ReturnButtonBackTextID);
            else if (wasSuccess)
                ReturnButton.text = Translation.Translate(ReturnButtonTextID);
            else
                ReturnButton.text = Translation.Translate(ReturnButtonBackTextID);
        }
    }
	
    public void Restart() {
        // The screen stays open if the restart request is refused.
        if (Delegator.I.TryRestartLevel())
            cleanMyself();
    }

    private static bool testNext = false;
    public void NextRace() {
        if (testNext)
            StartCoroutine(nextRace());
        else if (Delegator.I.TryLoadNextLevel())
            cleanMyself();
    }

    /// <summary>
    /// Polls each frame until the active scene has unloaded, then requests the next level; the
    /// screen is destroyed only if that request succeeds.
    /// </summary>
    IEnumerator nextRace() {
        AsyncOperation levelLoader = SceneManager.UnloadSceneAsync(DataMaster.I.ActiveScene.name);
        while (!levelLoader.isDone)
            yield return null;
        if (Delegator.I.TryLoadNextLevel())
            cleanMyself();
        
    }

    void cleanMyself() {
        Destroy(this.gameObject);
    }
}
