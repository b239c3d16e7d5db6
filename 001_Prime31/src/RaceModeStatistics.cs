/// <summary>
/// How a finished race went, kept by RaceScene next to its result.
/// </summary>
public class RaceModeStatistics
{
	public readonly int RecommendedPerformance;
	public readonly float AveragePickLength;
	public readonly int TricksUsed;
	public readonly int BlockedMoves;
	public readonly bool ObjectivesCompleted;

	public RaceModeStatistics(int recommendedPerformance, float averagePickLength, int tricksUsed, int blockedMoves, bool objectivesCompleted)
	{
		RecommendedPerformance = recommendedPerformance;
		AveragePickLength = averagePickLength;
		TricksUsed = tricksUsed;
		BlockedMoves = blockedMoves;
		ObjectivesCompleted = objectivesCompleted;
	}
}
