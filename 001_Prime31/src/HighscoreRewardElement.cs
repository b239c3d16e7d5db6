/*
 * Shows one reward amount and, when an animation is assigned, plays it forward, counts the text up
 * from zero over ScoreLerpTime, then plays it back. Setup shows the full amount and samples the
 * clip's first frame, and ReadyForRewardingPlayer zeroes the text before the count-up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using DarkTonic.MasterAudio;

public class HighscoreRewardElement : MonoBehaviour
{
    public RewardType TYPE { get { return RewardData.Type; } }
    public Challenge.RewardData RewardData { get; set; }

    public Animation RewardAnimation;
    public Text Amount;
    private int amount;

    public float ScoreLerpTime = 1.5f;

    public void Setup(Challenge.RewardData reward)
    {
        RewardData = reward;
        Amount.text = reward.Amount.ToString();
        amount = reward.Amount;
        if (RewardAnimation)
        {
            RewardAnimation.clip.SampleAnimation(gameObject, 0);
        }
    }

    public void ReadyForRewardingPlayer()
    {
        if (RewardAnimation)
        {
            Amount.text = 0.ToString();
        }
    }

    public void StartRewarding()
    {
        if (RewardAnimation)
        {
            StartCoroutine(rewardPlayer());
        }
    }

    IEnumerator rewardPlayer()
    {
        RewardAnimation.Play();
        var animState = RewardAnimation[RewardAnimation.clip.name];
        animState.speed = 1f;
        while (animState.normalizedTime < 1f) yield return null;
        float startTime = Time.time;
        // Starting the tick time at startTime makes the first sound play on the first frame, then
        // at most one every 0.2 s; 1.5 s gives about eight ticks.
        float scoreSoundInterval = startTime;
        while (Time.time < startTime + ScoreLerpTime)
        {
            Amount.text = Mathf.RoundToInt(Mathf.Lerp(0, amount, (Time.time - startTime) / ScoreLerpTime)).ToString();
            if (scoreSoundInterval < Time.time)
            {
                scoreSoundInterval += 0.2f;
                MasterAudio.PlaySound("score_counter");
            }

            yield return null;
        }
        // The final value is set explicitly, since the loop exits before progress reaches one.
        Amount.text = Mathf.RoundToInt(amount).ToString();
        animState.speed = -1f;
    }
}
