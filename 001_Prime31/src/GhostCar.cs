/*
 * Replays recorded samples on a ghost car. GhostSample stores X and Z position, a direction and a
 * timestamp. Height is not stored, so playback keeps the car's current local y. After Samples is
 * set, StartGhosting begins. FixedUpdate advances a clock and interpolates between the current
 * pair of samples, and NextSample shifts to the next pair. After the final pair, a coroutine
 * coasts the car to a stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public struct GhostSample{
    public float PosX;
    public float PosZ;
    public float LocRotX;
    public float LocRotY;
    public float LocRotZ;

    public float Time;

    public GhostSample(Vector3 p, Vector3 r, float time){
        PosX = p.x;
        PosZ = p.z;
        LocRotX = r.x;
        LocRotY = r.y;
        LocRotZ = r.z;
        
        Time = time;
    }

    /// <summary>
    /// FixedUpdate passes this to Quaternion.LookRotation, so it is read as a facing direction
    /// rather than Euler angles.
    /// </summary>
    public Vector3 LocRot{
        get{
            return new Vector3(LocRotX, LocRotY, LocRotZ);
        }
    }
}

public class GhostCar : MonoBehaviour {
    GhostSample lastSample = new GhostSample();
    GhostSample nextSample = new GhostSample();

    /// <summary>
    /// Index of nextSample within Samples.
    /// </summary>
    int index = 1;

    /// <summary>
    /// Time elapsed since lastSample; difference is the time gap between lastSample and nextSample.
    /// </summary>
    float startTime = 0f;
    float difference = 0f;
    bool started = false;

    public float VelocityDamping = 20f;

    public List<GhostSample> Samples{
        get;
        set;
    }


    void FixedUpdate(){
        if (started){
            startTime += Time.fixedDeltaTime;

            // When the clock passes the gap, NextSample moves on and subtracts the gap, keeping
            // the leftover time.
            if (difference < startTime){
                NextSample();
            }

            // A zero gap from equal timestamps would divide by zero below, so this step is
            // skipped.
            if (Mathf.Approximately(difference, 0f)){
                return;
            }

            var p0 = new Vector3(lastSample.PosX, transform.localPosition.y, lastSample.PosZ);
            var p1 = new Vector3(nextSample.PosX, transform.localPosition.y, nextSample.PosZ);

            // Example: samples at t=0, x=0 and t=0.2, x=4 with a clock of 0.05 give x=1.
            transform.transform.localPosition = p0 + (p1 - p0) * (startTime / difference);
            transform.rotation = Quaternion.Slerp(Quaternion.LookRotation(lastSample.LocRot), Quaternion.LookRotation(nextSample.LocRot), startTime / difference);
        }
    }

    public void StartGhosting(){
        // Interpolation needs a pair, so fewer than two samples leave the ghost idle.
        if (Samples == null || Samples.Count <= 1){
            return;
        }

        started = true;
        index = 1;

        lastSample = Samples[0];
        nextSample = Samples[1];

        startTime = Time.fixedDeltaTime;
        difference = nextSample.Time - lastSample.Time;

        Debug.Log("Samples = " + Samples.Count);
    }

    public void NextSample(){
        index++;
        // Past the final sample, interpolation stops and the last segment's velocity (distance
        // over its gap) is handed to the coast.
        if (index == Samples.Count){
            started = false;

            var p0 = new Vector3(lastSample.PosX, transform.localPosition.y, lastSample.PosZ);
            var p1 = new Vector3(nextSample.PosX, transform.localPosition.y, nextSample.PosZ);

            StartCoroutine(RaceOverHitTheBreaks((p1 - p0) / difference));
            return;
        }

        startTime -= difference;
        lastSample = nextSample;
        nextSample = Samples[index];
        difference = nextSample.Time - lastSample.Time;
    }

    IEnumerator RaceOverHitTheBreaks(Vector3 vel){

        while(0 < vel.magnitude){
            // Speed drops by VelocityDamping times the step each fixed update. With 20 and a 0.02
            // step that is 0.4, so 10 m/s stops after 25 steps while turning toward world forward.
            vel = Vector3.MoveTowards(vel, Vector3.zero, VelocityDamping * Time.fixedDeltaTime);
            transform.position += vel * Time.fixedDeltaTime;
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(Vector3.forward), VelocityDamping * Time.fixedDeltaTime);
            yield return new WaitForFixedUpdate();
        } 
    }
}
