/*
 * Holds one achievement's metadata as plain public fields. Completed and total steps are kept both
 * as integers and as preformatted strings.
 */
namespace Prime31
{
	public class GPGAchievementMetadata
	{
		public string formattedCompletedSteps;

		public string achievementId;

		public string achievementDescription;

		public int numberOfSteps;

		public int type;

		public double lastUpdatedTimestamp;

		public string formattedNumberOfSteps;

		public int state;

		public double progress;

		public string revealedIconUrl;

		public string unlockedIconUrl;

		public string name;

		public int completedSteps;

		public long xpValue;
	}
}
