/*
 * Shows the race result. Awake keeps the label's designer text as a format template and clears the
 * label, and Start caches GameDataHack. On each enable a coroutine waits one frame and then calls
 * Refresh, which chooses between restart/next buttons and a more-fuel hint by remaining fuel. The
 * coroutine then fills the label from the race result and toggles reward images by finishing
 * place.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class GameUIRaceOverPanel : MonoBehaviour
{
    public GameObject NextRaceButton;
    public GameObject RestartButton;
    public GameObject MoreFuelInfo;
    public UnityEngine.UI.Text GameOverText;
    public GameObject[] RewardImages;
    public string NewCarText;
    private string GameOverString;
    private GameDataHack gd;
    public GameUIRaceOverPanel()
    {
        this.NewCarText = "New car unlocked!";
    }
    public virtual void Awake()
    {
        if (this.GameOverText != null)
        {
            this.GameOverString = this.GameOverText.text;
            this.GameOverText.text = string.Empty;
        }
    }
    public virtual void Start()
    {
        this.gd = GameDataHack.inst;
    }
    public virtual void OnEnable()
    {
        GameUIRaceOverPanel a = this;
        this.StartCoroutine(a.waitABit());
    }
    private IEnumerator waitABit()
    {
        int i;
        // OnEnable runs before Start, so on the first enable gd is still null; waiting a frame
        // lets Start assign it before RaceResult is read.
        yield return null;
        this.Refresh();
        if (this.GameOverText != null)
        {
            // Template placeholders {0} to {3} receive the level, place text, reward, and either
            // NewCarText or an empty string.
            this.GameOverText.text = string.Format(this.GameOverString, this.gd.RaceResult.level, this.gd.RaceResult.placeText, this.gd.RaceResult.reward, ((!this.gd.RaceResult.newCar) ? (string.Empty) : (this.NewCarText)));
        }
        for (i = 0; i < this.RewardImages.Length; ++i)
        {
            if (this.RewardImages[i] != null)
            {
                // Images from index place-1 upward are shown. With three images and place 2, index
                // 0 is hidden and 1 and 2 are shown, so a better place lights more images.
                if (i >= this.gd.RaceResult.place - 1)
                {
                    this.RewardImages[i].SetActive(true);
                }
                else
                {
                    this.RewardImages[i].SetActive(false);
                }
            }
        }
        yield return null;
    }
    public virtual void Refresh()
    {
        if (Delegator.I.GetFuel() > 0)
        {
            if (this.MoreFuelInfo != null)
            {
                this.MoreFuelInfo.SetActive(false);
            }
            if (this.RestartButton != null)
            {
                this.RestartButton.SetActive(true);
            }
            if (this.NextRaceButton != null)
            {
                if (Delegator.I.CheckProgress())
                {
                    this.NextRaceButton.SetActive(true);
                }
                else
                {
                    this.NextRaceButton.SetActive(false);
                }
            }
        }
        else
        {
            // With no fuel, NextRaceButton is not touched and keeps whatever state it already had.
            if (this.MoreFuelInfo != null)
            {
                this.MoreFuelInfo.SetActive(true);
            }
            if (this.RestartButton != null)
            {
                this.RestartButton.SetActive(false);
            }
        }
    }
    public virtual void Main()
    {
    }
}
