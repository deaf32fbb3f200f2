namespace JobScheduler.Enums
{
    /// <summary>
    /// How a scheduled job repeats: Periodic runs on a fixed period; NextTick waits the period
    /// after each run has finished, so runs never overlap.
    /// </summary>
    public enum ExecutionType
    {
        Periodic,
        NextTick
    }
}
