namespace LanroLia.Storage.Management.Storage.VirtualVolume
{
    /// <summary>
    /// Represents the strategy type for failover decisions.
    /// </summary>
    public enum FailoverStrategyType
    {
        /// <summary>
        /// Failover decision is based on heartbeat status.
        /// </summary>
        Heartbeat = 0,

        /// <summary>
        /// Failover decision is based on node majority.
        /// </summary>
        NodeMajority = 1
    }
}
