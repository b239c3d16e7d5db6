/*
 * Keeps a pool of ChallengeElement cards under ButtonContent in step with DataMaster's challenge
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengeListUI : MonoBehaviour
{
    public List<ChallengeElement> TempButtons
    {
        get; set;
    }

    public bool IsMultiplayer = false;

    public ChallengeElement TempChallengeButton;
    public RectTransform ButtonContent;

    private void OnEnable()
    {
        gameObject.SetActive(false);
    }

    void disableThis()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Grows the pool by cloning TempChallengeButton until it matches the challenge count, hides
    /// any extra cards, then sets up card n with challenge n; disableThis becomes each card's
    /// DisablePanel, so opening a challenge hides this list.
    /// </summary>
    private void Refresh()
    {
        for (int i = TempButtons.Count; i < DataMaster.I.Challenges.Count; ++i)
        {
            TempButtons.Add(Instantiate(TempChallengeButton, ButtonContent, false));
        }

        for (int i = DataMaster.I.Challenges.Count; i < TempButtons.Count; ++i)
        {
            TempButtons[i].gameObject.SetActive(false);
        }

        int pos = 0;
        foreach (Challenge c in DataMaster.I.Challenges)
        {
            if (!TempButtons[pos].Setup(c, disableThis))
            {
                TempButtons[pos].gameObject.SetActive(false);
            }
            pos++;
        }
    }
}
