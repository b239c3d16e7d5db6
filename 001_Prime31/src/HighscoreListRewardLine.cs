/*
 * Builds one row of reward elements for a reward tier and later plays them out one at a time.
 * Setup looks up prefab descriptions in a PlayerRewarder list chosen by the owner type. It reuses
 * an inactive instance of the same reward type before instantiating a new one, and OnDisable
 * deactivates every instance so the next Setup can reuse it. ReadyForRewarding zeroes the shown
 * amounts. StartRewardingPlayer then launches a particle flight for each active element and waits
 * for each to finish, and each arrival starts the matching UI counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class HighscoreListRewardLine : MonoBehaviour
{
    /// <summary>
    /// Particle controllers are reparented here and keep their world position; it is assigned from
    /// outside and never set in this class.
    /// </summary>
    public Transform MyParticleRoot { get; set; }
    public GameObject[] Stars;
    public Transform RewardContent;
    public float RewardPlayerStartDelay = 1f;
    public float DelayBetweenRewardTypes = 0.5f;

    /// <summary>
    /// Set by Setup and read by getRewardElement; while it is still null, every IsAssignableFrom
    /// check is false, so no element is found.
    /// </summary>
    private Type ownerType;

    /// <summary>
    /// Only grows; inactive entries are recycled through findReusable.
    /// </summary>
    List<HighscoreRewardElement> instantiated = new List<HighscoreRewardElement>();

    public IEnumerator StartRewardingPlayer()
    {
        yield return rewardPlayer();
    }

    IEnumerator rewardPlayer()
    {
        yield return new WaitForSeconds(RewardPlayerStartDelay);
        // Counts elements that launched particles; once it is above zero, every later iteration
        // waits first, even one that then skips an inactive element.
        int active = 0;
        // do the particle animations..
        for (int i = 0; i < instantiated.Count; i++)
        {
            if (0 < active)
                yield return new WaitForSeconds(DelayBetweenRewardTypes);

            if (!instantiated[i].gameObject.activeSelf)
                continue;

            RewardPrefabType element = getRewardElement(instantiated[i].RewardData.Type);
            if (!string.IsNullOrEmpty(element.ShurikenParticleID))
            {
                Transform particleTarget = PlayerRewarder.I.GetParticleTargetForReward(instantiated[i].RewardData);
                HighscoreRewardElement rElement = instantiated[i];
                ParticleController controller = null;
                // If the controller cannot be created, the element's own count-up is not started,
                // but the loop still counts it as active.
                if (UIParticleHandler.I.InitShuriken(element.ShurikenParticleID, "Main Camera", out controller))
                {
                    rElement.StartRewarding();
                    controller.transform.SetParent(MyParticleRoot, true);
                    controller.SetOriginLocalPosition(instantiated[i].transform.position);
                    controller.SetTargetLocalPosition(particleTarget);
                    setupParticleControllerThings(controller, instantiated[i].RewardData);
                    controller.StartEmiter();
                }
                while (controller != null) yield return null;
                active++;
            }
        }
    }

    void setupParticleControllerThings(ParticleController controller, Challenge.RewardData data)
    {
        controller.TargetAmount = data.Amount;
        // Reward types without a case keep the Coin counter.
        UICounterHandler.Counter counter = UICounterHandler.Counter.Coin;
        switch (data.Type)
        {
            case RewardType.COIN:
                counter = UICounterHandler.Counter.Coin;
                break;
            case RewardType.GEAR:
                counter = UICounterHandler.Counter.Gear;
                break;
            case RewardType.FUEL:
                counter = UICounterHandler.Counter.Fuel;
                break;
        }
        UICounterHandler.I.StartScaling(counter, 0f);
        controller.OnParticleReachedTarget += (ParticleController ctrl) =>
        {
            // Clearing the delegate makes the handler run only once; the amount is read from the
            // captured controller when the particle arrives.
            ctrl.OnParticleReachedTarget = null;
            UICounterHandler.I.StartCounter(counter, controller.TargetAmount, 0f);
        };
    }

    RewardPrefabType getRewardElement(RewardType type)
    {
        // The first matching owner base type wins, and an unmatched type returns null, which Setup
        // logs and skips.
        if (typeof(ChallengeElement).IsAssignableFrom(ownerType))
        {
            return PlayerRewarder.I.RewardUIChallengeElementObjects.Find(o => o._RewardType.Equals(type));
        }
        else if(typeof(HighscorePanel).IsAssignableFrom(ownerType))
        {
            return PlayerRewarder.I.RewardUIRivallistObjects.Find(o => o._RewardType.Equals(type));
        }
        else if(typeof(ChallengeResultScreen).IsAssignableFrom(ownerType))
        {
            return PlayerRewarder.I.RewardUIChallengeResultObjects.Find(o => o._RewardType.Equals(type));
        }
        return null;
    }

    void OnDisable()
    {
        foreach (var o in instantiated)
            o.gameObject.SetActive(false);
    }

    public void ReadyForRewarding()
    {
        foreach (var o in instantiated)
        {
            if (o.gameObject.activeSelf)
                o.ReadyForRewardingPlayer();
        }
    }

    public void Setup(Challenge.Reward reward, int enabledStars, Type _ownerType)
    {
        ownerType = _ownerType;
        if (Stars != null)
        {
            for (int i = 0; i < Stars.Length; i++)
                Stars[i].SetActive(i < enabledStars);
        }

        for (int i = 0; i < reward.Types.Length; i++)
        {
            RewardPrefabType element = getRewardElement(reward.Types[i].Type);
            if (element == null)
            {
                Debug.LogError("No such element @ " + reward.Types[i].Type);
                continue;
            }
            // Only inactive instances of the same type are reused, so elements still active from
            // an earlier Setup stay visible alongside new ones.
            HighscoreRewardElement instance = findReusable(element._RewardType);
            if (!instance)
            {
                instance = GameObject.Instantiate(element.Prefab, RewardContent, false) as HighscoreRewardElement;
                instantiated.Add(instance);
            }
            else
                instance.gameObject.SetActive(true);

            instance.Setup(reward.Types[i]);
        }
    }

    HighscoreRewardElement findReusable(RewardType type)
    {
        return instantiated.Find(o => !o.gameObject.activeSelf && o.TYPE.Equals(type));
    }
}
