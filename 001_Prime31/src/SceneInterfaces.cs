/// <summary>
/// Scenes that UIDistance can read.
/// </summary>
public interface IDistance
{
	float GetDistanceTraveled();
	float GetDistanceRemaining();
}

/// <summary>
/// Scenes that UITimer can read.
/// </summary>
public interface ITimer
{
	float GetElapsedTime();
}

/// <summary>
/// Scenes that UIVelocity can read, in metres per second.
/// </summary>
public interface IVelocity
{
	float GetVelocity();
}

/// <summary>
/// Scenes that report a start before the countdown has ended.
/// </summary>
public interface IFoulStart
{
	void RegisterFoulEvent(Delegator.Action value);
	void UnRegisterFoulEvent(Delegator.Action value);
}

/// <summary>
/// Scenes that a GameOverTrigger ends when the player reaches it.
/// </summary>
public interface IGameOverTrigger
{
	void OnGameOver();
}
