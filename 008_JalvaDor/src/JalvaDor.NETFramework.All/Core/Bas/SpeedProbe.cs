/// <summary>
/// Wraps a speed measurement agent and withholds its readings for the first five seconds after
/// construction. It also returns null when the speed is zero and the agent's total quantity is
/// zero. The agent is called first on every call, so it sees every quantity even when the result is
/// discarded.
/// </summary>
internal sealed class SpeedProbe
{
    private readonly System.Diagnostics.Stopwatch warmUp = new System.Diagnostics.Stopwatch();
    private JalvaDor.Contracts.Data.Statistics.SpeedMeasurement.ISpeedMeasurementAgent agent;
    public SpeedProbe(JalvaDor.Contracts.Data.Statistics.SpeedMeasurement.ISpeedMeasurementAgent agent)
    {
        warmUp.Start();
        Agent = agent;
    }
    public JalvaDor.Contracts.Data.Statistics.SpeedMeasurement.ISpeedMeasurementAgent Agent
    {
        get
        {
            return agent;
        }
        private set
        {
            agent = value;
        }
    }
    public double? ProbeSpeed2(long quantity)
    {
        double? speed = Agent.ProbeSpeed(quantity);
        lock (warmUp)
        {
            // After the first call past five seconds the stopwatch stops, so later calls skip the
            // time check.
            if (warmUp.IsRunning)
            {
                if (warmUp.ElapsedMilliseconds < 5000L )
                {
                    return null;
                }
                warmUp.Stop();
            }
        }
        if (speed == 0.0 && Agent.TotalQuantity == 0L)
        {
            return null;
        }
        return speed;
    }
}
