/*
 * Runs the NetworkManager singleton against a host network described by one JSON document. The
 * static constructor writes that document into a new temp folder, sets LANROLIA_NETWORK_STATE to
 * the folder and puts stubs/network/bin first on PATH. As a result, the manager's nmcli and
 * ethtool calls read and write that document. Tests then list adapters, read single adapters,
 * change settings and the host name, and check what the manager reports back. All tests share one
 * state and one singleton, so the tests that write (ens3, the host name) change values that no
 * other test checks.
 */
using System.Net;
using System.Runtime.CompilerServices;
using LanroLia.NetworkManager.Network;

namespace Network.Tests;

/// <summary>
/// Drives 004's NetworkManager on its nmcli backend (chosen by appsettings.json) against the
/// nmcli/ethtool stand-ins in stubs/network, over a state folder written here.
/// </summary>
[Collection("host network")]
public class NmcliNetworkManagerTests
{
    /// <summary>
    /// Host state for the scripts. lo is loopback; ens1 is up with a static profile and full
    /// ethtool data; ens2 has state 30 and an auto profile with autoconnect off; ens3 and ens4 are
    /// up with static addresses. The tests expect state 100 to read as Up and 30 as Down.
    /// </summary>
    private const string State = """
    {
      "hostname": "node-a",
      "neighbours": { "10.0.1.77": ["52:54:00:00:00:77"] },
      "devices": {
        "lo":   { "type": "loopback", "mtu": 65536, "state": 100, "product": "", "mac": "00:00:00:00:00:00", "connection": "",
                  "ip4": { "addresses": ["127.0.0.1/8"], "gateway": "", "dns": [] },
                  "ethtool": { "port": "", "duplex": "", "supported": [], "advertised": [], "speed": 0 } },
        "ens1": { "type": "ethernet", "mtu": 9000, "state": 100, "product": "Virtio network device", "mac": "52:54:00:00:00:01", "connection": "mgmt",
                  "ip4": { "addresses": ["10.0.0.5/24"], "gateway": "10.0.0.1", "dns": ["10.0.0.53", "8.8.8.8"] },
                  "ethtool": { "port": "Twisted Pair", "duplex": "Full", "speed": 1000,
                               "supported": ["10baseT/Half", "10baseT/Full", "100baseT/Full", "1000baseT/Full"], "advertised": ["1000baseT/Full"] } },
        "ens2": { "type": "ethernet", "mtu": 1500, "state": 30, "product": "Virtio network device", "mac": "52:54:00:00:00:02", "connection": "data",
                  "ip4": { "addresses": [], "gateway": "", "dns": [] },
                  "ethtool": { "port": "FIBRE", "duplex": "Half", "speed": 10000, "supported": [], "advertised": [] } },
        "ens3": { "type": "ethernet", "mtu": 1500, "state": 100, "product": "Virtio network device", "mac": "52:54:00:00:00:03", "connection": "repl",
                  "ip4": { "addresses": ["192.168.7.2/24"], "gateway": "", "dns": [] },
                  "ethtool": { "port": "Twisted Pair", "duplex": "Full", "speed": 1000, "supported": [], "advertised": [] } },
        "ens4": { "type": "ethernet", "mtu": 1500, "state": 100, "product": "Virtio network device", "mac": "52:54:00:00:00:04", "connection": "ha",
                  "ip4": { "addresses": ["10.0.1.4/24"], "gateway": "", "dns": [] },
                  "ethtool": { "port": "Twisted Pair", "duplex": "Full", "speed": 1000, "supported": [], "advertised": [] } }
      },
      "connections": {
        "mgmt": { "type": "802-3-ethernet", "device": "ens1", "method": "manual", "addresses": ["10.0.0.5/24"], "gateway": "10.0.0.1",
                  "dns": ["10.0.0.53", "8.8.8.8"], "autoconnect": "yes", "mtu": "9000" },
        "data": { "type": "802-3-ethernet", "device": "ens2", "method": "auto", "addresses": [], "gateway": "", "dns": [], "autoconnect": "no", "mtu": "auto" },
        "repl": { "type": "802-3-ethernet", "device": "ens3", "method": "manual", "addresses": ["192.168.7.2/24"], "gateway": "", "dns": [], "autoconnect": "yes", "mtu": "auto" },
        "ha":   { "type": "802-3-ethernet", "device": "ens4", "method": "manual", "addresses": ["10.0.1.4/24"], "gateway": "", "dns": [], "autoconnect": "yes", "mtu": "auto" }
      }
    }
    """;

    /// <summary>
    /// Runs once before any test of this class, so the state folder and PATH are set before the
    /// manager first calls a script. Both variables are process-wide and stay set for the rest of
    /// the run.
    /// </summary>
    static NmcliNetworkManagerTests()
    {
        // Repository root, two folders above this file's folder (tests/Network.Tests). It comes
        // from the build-time path, so it does not depend on the working directory.
        var root = Path.GetFullPath(Path.Combine(SourceDirectory(), "..", ".."));

        // A GUID-named folder, so repeated or parallel runs never write into each other's state.
        var stateDir = Path.Combine(Path.GetTempPath(), "network-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(stateDir);
        File.WriteAllText(Path.Combine(stateDir, "network.json"), State);
        Environment.SetEnvironmentVariable("LANROLIA_NETWORK_STATE", stateDir);
        // Prepending puts these scripts ahead of any nmcli or ethtool already on the search path;
        // the ':' separator is the Unix PATH form.
        Environment.SetEnvironmentVariable("PATH", Path.Combine(root, "stubs", "network", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
    }

    /// <summary>
    /// CallerFilePath makes the compiler pass this source file's path when no argument is given, so
    /// the call returns the folder this file sits in.
    /// </summary>
    private static string SourceDirectory([CallerFilePath] string path = null) => Path.GetDirectoryName(path);

    /// <summary>
    /// Reads a single adapter by device name, e.g. "ens2".
    /// </summary>
    private static NetworkAdapterInfo Adapter(string id) => NetworkManager.Instance.GetNetworkAdapter(id);

    [Fact]
    public void ListsAdaptersWithTheirNmcliAndEthtoolData()
    {
        // Refresh is called before listing, so the list is rebuilt from the current state rather
        // than from adapters cached by an earlier test.
        NetworkManager.Instance.Refresh();
        var adapters = NetworkManager.Instance.GetNetworkAdapters();

        // The state has a loopback entry, but it is left out of the adapter list.
        Assert.DoesNotContain(adapters, a => a.Id == "lo");
        var ens1 = adapters.Single(a => a.Id == "ens1");
        Assert.Equal("Virtio network device", ens1.Description);
        Assert.Equal(NetworkAdapterStatus.Up, ens1.Status);
        Assert.Equal(9000, ens1.Mtu);
        Assert.True(ens1.Autoconnect);
        Assert.False(ens1.IPv4Properties.IsDhcpEnabled);
        var address = Assert.Single(ens1.IPv4Properties.UnicastAddresses);
        Assert.Equal(IPAddress.Parse("10.0.0.5"), address.Address);
        Assert.Equal(IPAddress.Parse("255.255.255.0"), address.SubnetMask);
        Assert.Equal(24, address.PrefixLength);
        Assert.Equal(new[] { IPAddress.Parse("10.0.0.1") }, ens1.IPv4Properties.GatewayAddresses);
        Assert.Equal(new[] { IPAddress.Parse("10.0.0.53"), IPAddress.Parse("8.8.8.8") }, ens1.IPv4Properties.DnsAddresses);
        Assert.Equal(NetworkAdapterPort.TwistedPair, ens1.AdvancedProperties.Port);
        Assert.Equal(NetworkAdapterDuplexMode.Full, ens1.AdvancedProperties.DuplexMode);
        Assert.Equal(new[] { "10baseT/Half", "10baseT/Full", "100baseT/Full", "1000baseT/Full" }, ens1.AdvancedProperties.SupportedLinkModes);
        Assert.Equal(new[] { "1000baseT/Full" }, ens1.AdvancedProperties.AdvertisedLinkModes);
    }

    [Fact]
    public void DisconnectedAdapterIsDownWithoutAddressesAndUnreportedLinkModes()
    {
        var ens2 = Adapter("ens2");

        Assert.Equal(NetworkAdapterStatus.Down, ens2.Status);
        Assert.Empty(ens2.IPv4Properties.UnicastAddresses);
        Assert.Empty(ens2.IPv4Properties.GatewayAddresses);
        // No active profile: the empty connection reads as method Auto and autoconnect off.
        Assert.True(ens2.IPv4Properties.IsDhcpEnabled);
        Assert.False(ens2.Autoconnect);
        // The upper-case "FIBRE" from ethtool still maps to the Fibre port.
        Assert.Equal(NetworkAdapterPort.Fibre, ens2.AdvancedProperties.Port);
        // The state says Half, yet the down adapter reports Unknown duplex.
        Assert.Equal(NetworkAdapterDuplexMode.Unknown, ens2.AdvancedProperties.DuplexMode);
        Assert.Empty(ens2.AdvancedProperties.SupportedLinkModes);
    }

    [Fact]
    public void ChangingTheAddressOfAnAdapterIsAppliedAndReadBack()
    {
        NetworkManager.Instance.UpdateNetworkAdapterSettings("ens3", new NetworkAdapterSettings
        {
            Mtu = 1400,
            IPv4Settings = new IPv4AdapterSettings
            {
                IsDhcpEnabled = false,
                IpAddress = IPAddress.Parse("172.16.5.9"),
                SubnetMask = IPAddress.Parse("255.255.0.0"),
                Gateway = IPAddress.Parse("172.16.0.1"),
                DnsServers = new[] { IPAddress.Parse("172.16.0.53") },
            },
        });

        var ens3 = Adapter("ens3");
        var address = Assert.Single(ens3.IPv4Properties.UnicastAddresses);
        Assert.Equal(IPAddress.Parse("172.16.5.9"), address.Address);
        Assert.Equal(16, address.PrefixLength);
        Assert.Equal(new[] { IPAddress.Parse("172.16.0.1") }, ens3.IPv4Properties.GatewayAddresses);
        Assert.Equal(new[] { IPAddress.Parse("172.16.0.53") }, ens3.IPv4Properties.DnsAddresses);
        Assert.Equal(1400, ens3.Mtu);
        // The list and GetNetworkAdapter return the very same object for ens3, so an update shows
        // through both.
        Assert.Same(ens3, NetworkManager.Instance.GetNetworkAdapters().Single(a => a.Id == "ens3"));
    }

    [Fact]
    public void StaticSettingsWithMoreThanTwoDnsServersAreRefusedAndNothingChanges()
    {
        var settings = new NetworkAdapterSettings
        {
            IPv4Settings = new IPv4AdapterSettings
            {
                IsDhcpEnabled = false,
                IpAddress = IPAddress.Parse("10.0.0.6"),
                SubnetMask = IPAddress.Parse("255.255.255.0"),
                DnsServers = new[] { IPAddress.Parse("1.1.1.1"), IPAddress.Parse("1.0.0.1"), IPAddress.Parse("8.8.4.4") },
            },
        };

        // Three DNS servers are more than static settings allow. The call throws before anything
        // is written, so ens1 keeps 10.0.0.5.
        Assert.Throws<ArgumentOutOfRangeException>(() => NetworkManager.Instance.UpdateNetworkAdapterSettings("ens1", settings));
        Assert.Equal(IPAddress.Parse("10.0.0.5"), Adapter("ens1").IPv4Properties.UnicastAddresses.Single().Address);
    }

    [Fact]
    public void HostNameIsSetAndReadBackThroughNmcli()
    {
        // The setter goes through nmcli, and the getter reads the name back from the state.
        NetworkManager.Instance.HostName = "node-b";

        Assert.Equal("node-b", NetworkManager.Instance.HostName);
    }
}
