/// <summary>
/// Pairs a challenge with the unlock state CheckForNewUnlocks assigned; casting yields the
/// challenge.
/// </summary>
[Unlock(typeof(ChallengeUnlock))]
public class ChallengeUnlock
{
	public enum CHALLENGE_UNLOCK
	{
		RUNNING,
		WAIT,
		READY,
		EXPIRED
	}

	public CHALLENGE_UNLOCK State { get; set; }

	public Challenge Challenge { get; set; }

	public static explicit operator Challenge(ChallengeUnlock cu)
	{
		return cu.Challenge;
	}
}
