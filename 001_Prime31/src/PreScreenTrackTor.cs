/*
 * Pre-level panel for TrackTor levels: after base.Start it fills the objective text with the
 * level's turnip amount, and it reports loading as LoadingDone(false).
 */
using UnityEngine;
using UnityEngine.UI;

public class PreScreenTrackTor : GameUILoadingPanel
{
    public OurUIText TrackTorObjectiveText;


    public override void Start()
    {
        base.Start();

        if (Delegator.I.CurrentScene && Delegator.I.CurrentScene.GetData() is TrackTorLevelData)
        {
            TrackTorLevelData overrideData = (Delegator.I.CurrentScene.GetData() as TrackTorLevelData);

            if (overrideData != null)
            {
                if (TrackTorObjectiveText)
                    TrackTorObjectiveText.SetText(TrackTorObjectiveText.text, overrideData.TurnipAmount.ToString());
            }
        }
    }

    protected override void startButtonPressedEvent()
    {
        // Passes false, as PreScreenRobin does, instead of the base's true.
        Game.I.LoadingDone(false);
    }
}
