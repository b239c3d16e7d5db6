/*
 * Scales mud particle emission and seeks the speed animation from a speed factor supplied by the
 * scene.
 */
using UnityEngine;

public class TrackTorVisuals : MonoBehaviour {

    public ParticleSystem[] MudThrowers;
    public Animator SpeedAnimator;
    public float MudAmount = 8;
    public string SpeedingClipName = string.Empty;

    public void SetMudAmount(float f){
        foreach (var p in MudThrowers) {
            var rate = p.emission;
            // The rate is MudAmount times f, so f = 0 stops mud.
            rate.rateOverTime = MudAmount * f;
        }
    }

    public void SetMovementAnimation(float f){
        // A factor of 1 starts the clip halfway, and 2 starts it at the beginning.
        SpeedAnimator.Play(SpeedingClipName,-1,1-f/2);
    }
}
