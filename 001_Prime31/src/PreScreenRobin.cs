/*
 * Pre-level panel for Robin levels: it hides the tutorial map button until the basic tutorial is
 * done, and reports loading as LoadingDone(false).
 */
using UnityEngine;

public class PreScreenRobin : GameUILoadingPanel
{
    public GameObject RobinMapButtonForTutorial;

    public override void Start()
    {
        if(RobinMapButtonForTutorial && !TutorialManager.I.BasicTutorialIsOver())
        {
            RobinMapButtonForTutorial.SetActive(false);
        }
        base.Start();
    }

    protected override void startButtonPressedEvent()
    {
        Game.I.LoadingDone(false);
    }
}
