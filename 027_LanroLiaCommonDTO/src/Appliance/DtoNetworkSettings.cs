using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance
{
    /// <summary>
    /// Network settings of a host: its name and the addressing of one adapter.
    /// </summary>
    public class DtoNetworkSettings : DtoBase
    {
        public string HostName { get; set; }

        public string NetworkAdapterName { get; set; }

        public bool EnableDHCP { get; set; }

        public string IpAddress { get; set; }

        public string SubnetMask { get; set; }

        public string DefaultGateway { get; set; }

        public List<string> DNSServers { get; set; }

        public int Mtu { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// How the host clock is kept: from the host or from NTP servers.
    /// </summary>
    public enum DtoTimeSynchronizationMode
    {
        HOST = 0,
        NTP = 1
    }

    /// <summary>
    /// Time zone and clock synchronization of a host.
    /// </summary>
    public class DtoTimeZoneSettings : DtoBase
    {
        public string TimeZoneId { get; set; }

        public DtoTimeSynchronizationMode DateTimeSynchronizationMode { get; set; }

        public IEnumerable<string> NtpServers { get; set; }
    }
}
