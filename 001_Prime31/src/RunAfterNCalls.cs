/// <summary>
/// Runs an action once, on the Nth call of TryRun; for example a load that waits for two server
/// answers runs when the second one arrives. Calls after that do nothing.
/// </summary>
public class RunAfterNCalls
{
	readonly System.Action action;
	int callsLeft;

	public RunAfterNCalls(System.Action action, int calls)
	{
		this.action = action;
		callsLeft = calls;
	}

	/// <summary>
	/// True on the call that ran the action.
	/// </summary>
	public bool TryRun()
	{
		if (callsLeft <= 0 || --callsLeft > 0)
			return false;

		if (action != null)
			action();
		return true;
	}
}
