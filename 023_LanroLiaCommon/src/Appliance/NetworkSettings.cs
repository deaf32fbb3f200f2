/*
 * Immutable snapshots of the appliance's network and time settings. NetworkSettings has three
 * constructors, and all of them lead into the six-argument one, which normalizes the DNS list.
 * TimeZoneSettings holds a time zone id, a sync mode and NTP servers as given.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Common.Appliance;

/// <summary>
/// The network settings of the appliance: static addresses, or DHCP.
/// </summary>
public class NetworkSettings
{
    /// <summary>
    /// Static-address form with DHCP off. A single DNS server becomes a one-item list, and a null
    /// or empty one gives an empty list.
    /// </summary>
    public NetworkSettings(string hostName, string ipAddress, string subnetMask, string defaultGateway, string dnsServer)
        : this(hostName, ipAddress, subnetMask, defaultGateway, string.IsNullOrEmpty(dnsServer) ? new List<string>() : new List<string> { dnsServer }, false)
    {
    }

    public NetworkSettings(string hostName, string ipAddress, string subnetMask, string defaultGateway, IEnumerable<string> dnsServers, bool enableDhcp)
    {
        HostName = hostName;
        IpAddress = ipAddress;
        SubnetMask = subnetMask;
        DefaultGateway = defaultGateway;
        // Copies into a new list, so later changes to the caller's sequence do not show here. Null
        // becomes empty, so DNSServer gives "" instead of failing; for example, two servers "a"
        // and "b" give "a b".
        DNSServers = dnsServers?.ToList() ?? new List<string>();
        EnableDHCP = enableDhcp;
    }

    /// <summary>
    /// DHCP form: address, mask and gateway stay null, and the DNS list is empty.
    /// </summary>
    public NetworkSettings(string hostName, bool enableDhcp)
        : this(hostName, null, null, null, null, enableDhcp)
    {
    }

    public string HostName { get; }

    public string IpAddress { get; }

    public string SubnetMask { get; }

    public string DefaultGateway { get; }

    public bool EnableDHCP { get; }

    public IEnumerable<string> DNSServers { get; }

    /// <summary>
    /// The DNS servers separated by spaces.
    /// </summary>
    public string DNSServer => string.Join(" ", DNSServers);
}

public enum EDateTimeSynchronizationMode
{
    Manual,
    NTP
}

/// <summary>
/// The appliance's time zone and how its clock is synchronized.
/// </summary>
public class TimeZoneSettings
{
    public TimeZoneSettings(string timeZoneId, EDateTimeSynchronizationMode synchronizationMode, IEnumerable<string> ntpServers)
    {
        TimeZoneId = timeZoneId;
        SynchronizationMode = synchronizationMode;
        // Stored as given, unlike DNSServers: it is not copied, and it may be null.
        NtpServers = ntpServers;
    }

    public string TimeZoneId { get; }

    public EDateTimeSynchronizationMode SynchronizationMode { get; }

    public IEnumerable<string> NtpServers { get; }
}
