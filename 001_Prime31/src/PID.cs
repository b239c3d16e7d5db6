/*
 * Discrete PID controller whose integral and last error carry over between GetOutput calls and are
 * not serialized.
 */
using System;
using UnityEngine;

[Serializable]
public class PID
{
    public float Kp = 1;

    public float Ki = 0;

    public float Kd = 0.1f;

    [NonSerialized]
    float P, I, D;

    [NonSerialized]
    float lastError;

    /// <summary>
    /// Copies only the gains, so the copy starts with no accumulated integral or previous error.
    /// </summary>
    public PID(PID other)
    {
        Kp = other.Kp;
        Ki = other.Ki;
        Kd = other.Kd;
    }

    public PID(float kp, float ki, float kd)
    {
        Kp = kp;
        Ki = ki;
        Kd = kd;
    }

    public float GetOutput(float currentError, float deltaTime)
    {
        P = currentError;
        I += P * deltaTime;
        D = (P - lastError) / deltaTime;
        lastError = currentError;

        return P * Kp + I * Ki + D * Kd;
    }
}
