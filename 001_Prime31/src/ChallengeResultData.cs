/*
 * Holds the score of a finished challenge; the nested burnout variant also carries a MaxSpeed
 * value.
 */
using UnityEngine;


public class ChallengeResultData
{
    public float Score;

    public ChallengeResultData(float score)
    {
        Score = score;
    }

    /// <summary>
    /// Dunsfold Burnout
    /// </summary>
    public class DunsfoldBurnout : ChallengeResultData
    {
        public float MaxSpeed;

        public DunsfoldBurnout(float score, float maxSpeed) : base(score)
        {
            MaxSpeed = maxSpeed;
        }
    }
}
