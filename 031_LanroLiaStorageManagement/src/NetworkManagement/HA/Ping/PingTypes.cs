namespace LanroLia.Storage.Management.NetworkManagement.HA.Ping
{
    /// <summary>
    /// Result of pinging an address.
    /// </summary>
    public class PingStatistics
    {
        public int Transmitted { get; set; }
        public int Received { get; set; }
        public double AvgRoundtripTimeMs { get; set; }
    }

    /// <summary>
    /// Result of probing whether other hosts hold an address: every reply to a duplicate address
    /// detection probe is an extra packet.
    /// </summary>
    public class IpDuplicateStatistic
    {
        public int Transmitted { get; set; }
        public int Received { get; set; }
        public int ExtraPacketsCount { get; set; }
    }
}
