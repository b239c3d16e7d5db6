/*
 * Pickup that credits CoinAmount either to the board through Delegator or by sending AddCoins to
 * whatever hit it. It then shows the pickup message, hides itself, and plays an optional extra
 * sound after a delay.
 */
using UnityEngine;

using DarkTonic.MasterAudio;

public class BoatObstacleCoin : BoatObstacle
{
    private Collider col;
    [SoundGroup]
    public string AdditiveSound;
    public int CoinAmount = 1;
    public bool AddCoinsToBoard = true;

    public float DelayForAdditiveSound = 0.5f;

    public override void Enable()
    {
        // The collider is fetched on first Enable because this class has no Awake to cache it.
        if (!col)
        {
            col = gameObject.GetComponent<Collider>();
        }

        col.enabled = true;
        gameObject.SetActive(true);
    }

    public override void OnHitEnter(GameObject obj)
    {
        if (AddCoinsToBoard)
        {
            Delegator.I.TryAddCoinsOnRandomSpot(CoinAmount);
        }
        else
        {
            obj.SendMessage("AddCoins", CoinAmount, SendMessageOptions.DontRequireReceiver);
        }

        MessageSystem.I.ShowCoinPickedFromWorldMessage();

        // The collider is disabled before deactivation so the same coin cannot be collected again.
        if (col)
        {
            col.enabled = false;
        }

        gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(AdditiveSound))
        {
            // PlaySound is called by name after DelayForAdditiveSound seconds.
            Invoke("PlaySound", DelayForAdditiveSound);
        }
    }

    private void PlaySound()
    {
        MasterAudio.PlaySound(AdditiveSound);
    }
}
