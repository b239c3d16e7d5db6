using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuyMoreMovesDialog : MonoBehaviour
{
    #region VARS
    /// <summary>
    /// This is the text component
    /// it'll be set dyamically with a Translation by default like this (string.Format(Translation.Translate(MoveTheGoalTextTranslation), MoveCountAmount))
    /// "In {0} moves, reach your goal?"
    /// </summary>
    public Text MoveTheGoalText;
    /// <summary>
    /// Key for the text above, make sure this translation has a {0} in it to notify the amount of moves received
    /// </summary>
    public string MoveTheGoalTextTranslation = "ID_BUY_MORE_MOVES_GOAL_TEXT{0}";
    /// <summary>
    /// How many coins the extra moves cost
    /// </summary>
    public int MoveCountCost = 30;
    /// <summary>
    /// How much the move costs
    /// </summary>
    public Text MoveCountCostText;
    /// <summary>
    /// How many moves you should get
    /// </summary>
    public int MoveCountAmount = 10;
    /// <summary>
    /// Use {0} to include the seconds
    /// e.g. "0:{0}".  This will create 0:10, 0:09, etc.
    /// </summary>
    public string SecondsFormatTranslation = "ID_TIME_SS{0}";
    /// <summary>
    /// Private var to store the raceScene to access time
    /// </summary>
    private RaceScene rScene;
    /// <summary>
    /// Length of popup Timer - set in RaceScene
    /// </summary>
    private float durationTillDisable;
    /// <summary>
    /// the default coin color of the text
    /// </summary>
    private Color defCoinColor;
    /// <summary>
    /// time left to buy
    /// </summary>
    public Text SecondsRemaining;
    private float pauseTime;
    private bool shopWasOpen;

    public UIGroupFader ToggleOrbsGroup;

    #endregion

    public void EnableUIInforPanel(bool value)
    {
        if (GameUIInformationDisplay.I && GameUIInformationDisplay.I.gameObject.activeSelf != value)
        {
            GameUIInformationDisplay.I.gameObject.SetActive(value);
            GameUIInformationDisplay.I.gameObject.transform.SetAsLastSibling();
        }
    }

    #region START_UP
    private void Awake()
    {
        if (MoveCountCostText)
        {
            defCoinColor = MoveCountCostText.color;
            MoveCountCostText.text = MoveCountCost.ToString();
        }
    }

    private void OnEnable()
    {
        // The dialog only works inside a RaceScene; in any other scene it switches itself off at
        // once.
        if (!Delegator.I || !Delegator.I.CurrentScene || !Delegator.I.CurrentScene.GetType().IsAssignableFrom(typeof(RaceScene)))
        {
            gameObject.SetActive(false);
            return;
        }

        //set the text to correct amount
        if (MoveTheGoalText)
        {
            MoveTheGoalText.text = string.Format(Translation.Translate(MoveTheGoalTextTranslation), MoveCountAmount);
        }
        rScene = (RaceScene)Delegator.I.CurrentScene;
        durationTillDisable = rScene.BuyMoreMovesDuration;
        //wait for time to close Window
        StartCoroutine(disableWindow());
        Delegator.ShowCoinsText += onCoinsChanged;
        // Called once by hand so the cost colour matches the current coins before any change event
        // arrives.
        onCoinsChanged(Delegator.I.GetCoins());

        shopWasOpen = false;

        ToggleOrbsGroup.SetOn();
    }

    private void OnDisable()
    {
        Delegator.ShowCoinsText -= onCoinsChanged;
        if (GameUIInformationDisplay.I && GameUIInformationDisplay.I.gameObject.activeSelf)
        {
            GameUIInformationDisplay.I.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Waits for a pre determined time and then closes itself
    /// </summary>
    /// <returns></returns>
    IEnumerator disableWindow()
    {
        // The first frame is skipped before the info panel is shown.
        yield return null;

        EnableUIInforPanel(true);

        // The end time lives in RaceScene.BuyMoreMovesTimer, so pushing that value forward is what
        // extends the countdown.
        while (Time.time < rScene.BuyMoreMovesTimer)
        {
            if (ShopManager.I.IsShopPanelOpen())
            {
                shopWasOpen = true;
                // While the shop is open, the end time is kept pauseTime seconds ahead of now, so
                // the countdown freezes; e.g. 7.2 s left shows 8 until the shop closes.
                rScene.BuyMoreMovesTimer = pauseTime + Time.time;

                if (SecondsRemaining)
                {
                    SecondsRemaining.text = string.Format(Translation.Translate(SecondsFormatTranslation), Mathf.CeilToInt(pauseTime));
                }

            }
            else if (SecondsRemaining)
            {
                SecondsRemaining.text = string.Format(Translation.Translate(SecondsFormatTranslation), Mathf.CeilToInt(rScene.BuyMoreMovesTimer - Time.time));
            }

            // Once the player comes back from the shop with enough coins, the purchase happens on
            // its own without a second tap.
            if (shopWasOpen && Delegator.I.HasCoins(MoveCountCost) && !ShopManager.I.IsShopPanelOpen())
            {
                BuyMoreMoves();
            }

            yield return new WaitForSeconds(0.1f);
        }

        Debug.Log("Buy more moves popup ran out of time...");

        gameObject.SetActive(false);

    }
    #endregion
    #region CALLBACKS
    /// <summary>
    /// Called by the Button and is cancelled by the scene script
    /// </summary>
    public void BuyMoreMoves()
    {
        // SetCoins is given a negative amount, so it is treated here as a change to the balance,
        // not a new total.
        if (Delegator.I.HasCoins(MoveCountCost))
        {
            Delegator.I.SetCoins(-MoveCountCost);
            //give more!
            rScene.BuyMoreMoves(MoveCountAmount);
            AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes("BoughtMoreMoves:" + DataMaster.I.CurrentCampaign.Name + ":", "CoinsLeft", Delegator.I.GetCoins(), AnalyticsHandler.I.getCurrentLevel());
            gameObject.SetActive(false);

        }
        else
        {
            // When coins are short, the time left is stored before the shop opens so the countdown
            // can be frozen at that value.
            pauseTime = rScene.BuyMoreMovesTimer - Time.time;
            Delegator.I.OpenShop(1);
        }

        // Cleared after both branches so an automatic purchase is tried only once per shop visit.
        shopWasOpen = false;

    }
    #endregion

    void onCoinsChanged(int value)
    {
        if (MoveCountCostText)
        {
            // The cost turns red when the player has fewer coins than it costs, and goes back to
            // its starting colour once they can afford it.
            if (MoveCountCost <= value)
            {
                MoveCountCostText.color = defCoinColor;
            }
            else
            {
                MoveCountCostText.color = Color.red;
            }
        }
    }

    public void IGiveUp()
    {

        AnalyticsHandler.I.TrySendToGameAnalyticsWithTimes("BoughtMoreMoves:PlayerGaveUp:" + DataMaster.I.CurrentCampaign.Name + ":", "CoinsLeft", Delegator.I.GetCoins(), AnalyticsHandler.I.getCurrentLevel());
        rScene.IGiveUp();
        gameObject.SetActive(false);

    }

}
