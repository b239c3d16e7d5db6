/*
 * Drives a rival car's visuals: each frame it scales the mover animation's playback speed by a
 * curve evaluated at the race's current speed plus a small random offset, and it can swap in a
 * spawned car model and take over that model's license plate and blocker indicator anchor points.
 * Start caches the animation's base speed, hides the blocker indicator and launches the coroutine
 * that keeps rerolling the offset, which Update then reads. Subclasses extend it through the empty
 * virtual hooks, which SpawnVisualCar and Update call at fixed points.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;

[Serializable]
public class RivalCarVisualsData : MonoBehaviour {
    public Animation MoverAnimator;
    public string MoverAnimationName = "Take 001";
    public AnimationCurve MoverAnimationReferenceCurve;
    public Transform LisencePlatePoint;
    public GameObject BlockerIndicatorObject;
    /// <summary>
    /// Base playback speed captured in Start; stays 1 when no animator is assigned.
    /// </summary>
    private float orgSpeed = 1;
    protected float modifiedSpeed;
    private float fuzzyThing;
    public virtual void Start() {
        if (MoverAnimator) orgSpeed = MoverAnimator[MoverAnimationName].speed;
        if (BlockerIndicatorObject != null) {
            BlockerIndicatorObject.SetActive(false);
        }
        StartCoroutine(fuzzyIt());
    }
    public virtual void Update() {
        if (CarRaceVisuals.I) {
            // When no race visuals instance exists, modifiedSpeed keeps its previous value.
            modifiedSpeed = CarRaceVisuals.I.currentSpeed;
        }

        // Example: base speed 1, race speed 0.5 and offset 0.03, with a curve giving 0.8 at 0.53,
        // play the animation at 0.8.
        if (MoverAnimator) MoverAnimator[MoverAnimationName].speed = orgSpeed * MoverAnimationReferenceCurve.Evaluate(modifiedSpeed + fuzzyThing);

        continueUpdate();

    }

    public virtual IEnumerator SpawnVisualCar(GameObject carVisualObject) {
        if (carVisualObject != null) {
            // Waits one frame before instantiating the model.
            yield return null;
            GameObject o = (GameObject) Instantiate(carVisualObject,transform.position,transform.rotation);
            if (o) {
                o.transform.parent = transform;
                RivalCarVisuals rcv = (RivalCarVisuals) o.GetComponent(typeof(RivalCarVisuals));
                if (rcv) {
                    if (rcv.LisencePlatePoint != null) {
                        // Moves this component's own plate anchor onto the model's anchor and
                        // reparents it there, then hides the model's anchor, so plates attached
                        // later through SetLisencePlate follow the model.
                        LisencePlatePoint.position = rcv.LisencePlatePoint.position;
                        LisencePlatePoint.rotation = rcv.LisencePlatePoint.rotation;
                        LisencePlatePoint.parent = rcv.LisencePlatePoint.parent;
                        rcv.LisencePlatePoint.gameObject.SetActive(false);
                    }
                    if (rcv.BlockerIndicatorObject != null) {
                        BlockerIndicatorObject.transform.position = rcv.BlockerIndicatorObject.transform.position;
                        BlockerIndicatorObject.transform.rotation = rcv.BlockerIndicatorObject.transform.rotation;
                        BlockerIndicatorObject.transform.parent = rcv.BlockerIndicatorObject.transform.parent;
                    }
                }else Debug.LogError("No RivalCarVisuals-component in visual car model "+o.name+"!");
                // The placement hook runs even when the model has no RivalCarVisuals component.
                PlaceInstantiatedVisualObject(o);
            }
        }
    }

    public virtual void SpawnDirtyTrick(GameObject dirtyTrickObject) {
    }
    public virtual void SetLisencePlate(GameObject plate) {
        if (LisencePlatePoint != null && plate != null) {
            GameObject nlp = (GameObject) Instantiate(plate,LisencePlatePoint.position,LisencePlatePoint.rotation);
            nlp.transform.parent = LisencePlatePoint;
        }

    }

    public virtual void ShowBlockerIndicatorObject(bool b) {
        if (BlockerIndicatorObject != null) {
            BlockerIndicatorObject.SetActive(b);
        }
    }

    public virtual void SetName(string rivalName) {
    }

    public virtual void PlaceInstantiatedVisualObject(GameObject o) {
    }
    public virtual void continueUpdate() {
    }
    private IEnumerator fuzzyIt()
    {
        while(true)
        {
            // The offset is rerolled in [-0.05, 0.05] every 1.5 to 3 seconds, in a loop that never
            // exits on its own.
            fuzzyThing = UnityEngine.Random.Range(-0.05f,0.05f);
            yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f,3.0f));
        }
    }
    public virtual void Main() {
    }
}
