/*
 * Serializable per-level tuning data: difficulty bounds, rewards, fuel cost, blocks, rivals and
 * secondary requirements, with the numeric level number parsed lazily from LevelID and cached.
 */
using UnityEngine;

[System.Serializable]
public class Difficulty
{
	public string LevelID;
    private int levelID = 0;
	
	public float DiffMIN;
	public float DiffMID;
	public float DiffMAX;
	
	public float TrickRewardMultiplier;
	public float CubePickReward;
	
	public int FuelCost;
	
	public int PlacementToQualify;
	public int[] PlacementRewards;
	
	public int RecommendedPerformance;
	
	public float BlockChance;
	public int BlockCount;
	
	public int RaceDistance;
	public int RaceMoves;
	public int RivalCount;
	
	public string[] SecondaryReqID;
	public float[] SecondaryReqVal;

    public int GetLevelID
    {
        get
        {
            // Zero marks "not parsed yet", so "L12" becomes 12 once, while an ID parsing to 0 is
            // reparsed every call.
            if (levelID == 0)
            {
                string id = LevelID.TrimStart('L');
                levelID = System.Convert.ToInt32(id);
            }
			
            return levelID;
        }
    }

    /// <summary>
    /// Lets callers write `if (difficulty)` as a null check.
    /// </summary>
    public static implicit operator bool(Difficulty dif)
    {
        return (dif != null);
    }
}
