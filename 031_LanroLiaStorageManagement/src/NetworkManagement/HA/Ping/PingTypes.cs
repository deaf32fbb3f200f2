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

    public class IpDuplicateStatistic
    {
    }
}
