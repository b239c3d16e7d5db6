/*
 * Shows the set challenge's translated name when the optional text field is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class HowToPopup : ChallengeUIPanelBase
{
    public Text NameText;

    protected override void OnSetChallenge()
    {
        if(NameText)
        {
            NameText.text = Translation.Translate(Challenge.Name);
        }
    }
}
