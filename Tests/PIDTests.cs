using Xunit;

public class PIDTests
{
	[Fact]
	public void OutputSumsProportionalIntegralAndDerivative()
	{
		var pid = new PID(2f, 0.5f, 1f);
		// first call: P=4, I=4*0.5=2, D=(4-0)/0.5=8
		Assert.Equal(2f * 4f + 0.5f * 2f + 1f * 8f, pid.GetOutput(4f, 0.5f), 3);
		// copy keeps gains only: fresh integral and last error
		var copy = new PID(pid);
		Assert.Equal(pid.Kp * 1f + pid.Ki * 1f + pid.Kd * 1f, copy.GetOutput(1f, 1f), 3);
	}
}
