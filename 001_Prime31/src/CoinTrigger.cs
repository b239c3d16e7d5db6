/*
 * Coin pickup: when a collider tagged PlayerTag enters any child DelegateTrigger, it grants
 * CoinAmount coins through Delegator, plays an optional sound, spawns particles at the contact
 * point and deactivates itself. Start routes each child trigger's onTriggerEnter to this handler.
 * AddToReuse notifies onCoinDisable and hides the object, and ResetObject reactivates it for
 * another use.
 */
using DarkTonic.MasterAudio;
using System;
using UnityEngine;

public class CoinTrigger : MonoBehaviour
{
    public string PlayerTag = string.Empty;
    [SoundGroup]
    public string OnSpawnSound;
    [SoundGroup]
    public string OnTriggerSound;
    public Vector3 SpawnOffset { get; set; }
    public float SoundDelay;

    public int CoinAmount = 1;
    public Delegator.Action<CoinTrigger> onCoinDisable;

    public GameObject OnCoinPickedParticles;

    public string AnimationStateName;

    private void Start()
    {
        DelegateTrigger[] dTs = gameObject .GetComponentsInChildren<DelegateTrigger>();
        foreach (DelegateTrigger d in dTs)
        {
            d.onTriggerEnter = onTriggerEnter;
        }
    }

    public void ResetObject()
    {
        gameObject.SetActive(true);
        enabled = true;

        Animator anim = gameObject.GetComponent<Animator>();
        if (anim && !string.IsNullOrEmpty(AnimationStateName))
        {
            anim.PlayInFixedTime(AnimationStateName, 0, 0f);
        }

        MasterAudio.PlaySound(OnSpawnSound);
    }

    public void AddToReuse()
    {
        if (onCoinDisable != null) onCoinDisable(this);
        gameObject.SetActive(false);
    }

    void onTriggerEnter(Collider other, Vector3 point)
    {
        // Clearing enabled on pickup makes later contacts do nothing until ResetObject sets it
        // again.
        if (other.tag != PlayerTag || !enabled) return;

        Delegator.I.TryAddCoinsOnRandomSpot(CoinAmount);

        if (!string.IsNullOrEmpty(OnTriggerSound)) MasterAudio.PlaySound(OnTriggerSound, 1, null, SoundDelay);

        // The particles are parented to the coin's parent, not the coin, so they keep playing
        // after the coin is deactivated.
        GameObject go = Instantiate<GameObject>(OnCoinPickedParticles, transform.parent);

        go.transform.position = point;

        enabled = false;
        AddToReuse();
    }
}
