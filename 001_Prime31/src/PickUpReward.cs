/*
 * Handles a tappable reward crate and keeps RotaryRewards.SpawnedBoxCounter equal to the number of
 * live crates by incrementing it in Start and decrementing it in OnDestroy. MouseDown asks
 * RotaryRewards to grant this reward; only on success does it send an analytics event, remove the
 * rotary entry by rotaryId, destroy the parent object, play the sound and spawn the break effect.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class PickUpReward : MonoBehaviour
{
    public GameObject destroyShuriken;
    public string destroySound;
    [HideInInspector] public int rotaryId;
    [HideInInspector] public int rewardId;

    private void Start()
    {
        RotaryRewards.SpawnedBoxCounter += 1;
    }

    private void OnDestroy()
    {
        RotaryRewards.SpawnedBoxCounter -= 1;
    }

    public void MouseDown()
    {
        if (RotaryRewards.I.TryGivePickUpReward(this))
        {
            AnalyticsHandler.I.TrySendCaravanEvent("CrateCrushed", true);
            RotaryHandler.I.TryRemoveRotaryReward(rotaryId);
            // Destroy is deferred to the end of the frame, so the sound and the effect below still
            // run with this transform intact.
            Destroy(transform.parent.gameObject);
            PlayDestroySound(destroySound);
            StartDestroyShuriken();
        }
    }

    private void StartDestroyShuriken()
    {
        if (destroyShuriken != null)
        {
            GameObject destroyObject = Instantiate(destroyShuriken);
            destroyObject.transform.position = transform.position;
            destroyObject.transform.rotation = transform.rotation;
            // The effect sits at the crate's pose under the scene root, not the destroyed parent,
            // and is removed after 2 seconds.
            destroyObject.transform.SetParent(transform.root);
            Destroy(destroyObject, 2f);
        }
    }

    private void PlayDestroySound(string argName)
    {
        // An unknown group name plays nothing and raises no error.
        if (MasterAudio.SoundGroupExists(argName))
        {
            MasterAudio.PlaySound(argName);
        }
    }
}
