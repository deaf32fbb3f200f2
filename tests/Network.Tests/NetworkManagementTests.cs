using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LanroLia.Common.DTO.Appliance.Network;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.NetworkManagement;
using LanroLia.Storage.Management.NetworkManagement.HA.ConnectionValidators.Validators;
using LanroLia.Storage.Management.NetworkManagement.HA.DTO;
using HostNetworkManager = LanroLia.NetworkManager.Network.NetworkManager;
using LanroLia.Storage.Management.NetworkManagement.HA.Ping;
using SystemPing = LanroLia.Storage.Management.NetworkManagement.HA.Ping.Ping;

namespace Network.Tests;

/// <summary>
/// 031's network management over 004's NetworkManager on the stand-ins (state of
/// NmcliNetworkManagerTests), and 031's HA validators with the ping stand-in on loopback.
/// </summary>
[Collection("host network")]
public class NetworkManagementTests
{
    /// <summary>
    /// RunClassConstructor runs a static constructor at most once per type, so that setup happens
    /// even when this class runs alone.
    /// </summary>
    static NetworkManagementTests() => RuntimeHelpers.RunClassConstructor(typeof(NmcliNetworkManagerTests).TypeHandle);

    /// <summary>
    /// Role names kept in memory; the program hands in 043's script-based role provider.
    /// </summary>
    private class Roles : INetworkAdapterRoleProvider
    {
        /// <summary>
        /// Management starts as "ens1", which the listing test expects back as the management
        /// adapter. The ipAddress arguments are ignored, and List.Remove drops only the first
        /// matching name and ignores missing ones.
        /// </summary>
        public string Management = "ens1";
        public readonly List<string> Iscsi = new(), Replica = new();
        public string GetManagementAdapterName() => Management;
        public IEnumerable<string> GetIscsiAdaptersNames() => Iscsi;
        public IEnumerable<string> GetReplicaAdaptersNames() => Replica;
        public void SetManagementAdapter(string ipAddress, string interfaceName) => Management = interfaceName;
        public void SetIscsiAdapter(string ipAddress, string interfaceName) => Iscsi.Add(interfaceName);
        public void RemoveIscsiAdapter(string ipAddress, string interfaceName) => Iscsi.Remove(interfaceName);
        public void SetReplicaAdapter(string ipAddress, string interfaceName) => Replica.Add(interfaceName);
        public void RemoveReplicaAdapter(string ipAddress, string interfaceName) => Replica.Remove(interfaceName);
    }

    /// <summary>An appliance that only answers its host name (all the validators read of it).</summary>
    public class Appliance : DispatchProxy
    {
        /// <summary>
        /// Every call on the proxied interface lands here, and only the HostName getter gives a
        /// value; every other member returns null.
        /// </summary>
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == "get_HostName" ? "partner" : null;
    }

    /// <summary>
    /// DispatchProxy.Create needs Appliance to be a non-sealed class with a parameterless
    /// constructor.
    /// </summary>
    private static readonly IStorageAppliance Partner = DispatchProxy.Create<IStorageAppliance, Appliance>();

    private static DtoNodeHaNetworkConfig Local(string adapter, string ip, int mtu) =>
        new(new DtoHaNetworkConfig { AdapterName = adapter, Ip = ip, Mask = "255.0.0.0", Mtu = mtu, Role = DtoNetworkAdapterRoleType.ISCSI }, "local");

    /// <summary>
    /// The node id "partner" matches the host name the proxy answers.
    /// </summary>
    private static DtoHaNodeNetworkConfig Remote(params DtoHaNetworkConfig[] networks) => new() { NodeId = "partner", Networks = networks };

    [Fact]
    public void AdaptersAreListedWithAddressesAndRoles()
    {
        var provider = new NetworkAdapterProvider(null, HostNetworkManager.Instance, new Roles());

        var adapters = provider.GetAdapters();
        var ens1 = adapters.Single(a => a.Id == "ens1");
        Assert.Equal(NetworkAdapterStatusDto.Up, ens1.Status);
        Assert.Equal("10.0.0.5", ens1.IPv4Properties.IpAddress);
        Assert.Equal("255.255.255.0", ens1.IPv4Properties.SubnetMask);
        Assert.Equal("10.0.0.1", ens1.IPv4Properties.Gateway);
        Assert.Equal(DtoNetworkAdapterRoleType.Management, ens1.Role);
        // ens2 is not named in Roles, so it is expected to come back Unassigned.
        Assert.Equal(DtoNetworkAdapterRoleType.Unassigned, adapters.Single(a => a.Id == "ens2").Role);
        Assert.Equal("ens1", provider.GetManagementAdapter().Id);
    }

    [Fact]
    public void AddressAndRoleOfAnAdapterAreChanged()
    {
        var roles = new Roles();
        var provider = new NetworkAdapterProvider(null, HostNetworkManager.Instance, roles);

        provider.ChangeNetworkAdapterSettings("ens4", new DtoNetworkAdapterSettings
        {
            IPv4Settings = new DtoNetworkAdapterIPv4Settings { IsDhcpEnabled = false, IpAddress = "10.0.2.9", SubnetMask = "255.255.0.0", DnsServers = [] }
        });
        // Setting Replica after ISCSI must remove ens4 from the ISCSI list, as Assert.Empty
        // checks, so an adapter holds one role at a time.
        provider.SetAdapterRole("ens4", DtoNetworkAdapterRoleType.ISCSI);
        provider.SetAdapterRole("ens4", DtoNetworkAdapterRoleType.Replica);

        var ens4 = provider.GetAdapter("ens4");
        Assert.Equal("10.0.2.9", ens4.IPv4Properties.IpAddress);
        Assert.Equal("255.255.0.0", ens4.IPv4Properties.SubnetMask);
        Assert.Equal(DtoNetworkAdapterRoleType.Replica, ens4.Role);
        Assert.Empty(roles.Iscsi);
    }

    [Fact]
    public async Task PingValidatorAcceptsALoopbackPartnerAndReportsAnUnreachableOne()
    {
        // Both the local appliance and the lookup from node id give Partner, and pings go through
        // the real ping class.
        var validator = new PingValidator(Partner, _ => Partner, new SystemPing());
        var reachable = new DtoHaNetworkConfig { AdapterName = "lo", Ip = "127.0.0.2", Mtu = 1500, Role = DtoNetworkAdapterRoleType.ISCSI };
        var noAddress = new DtoHaNetworkConfig { AdapterName = "lo", Ip = "", Role = DtoNetworkAdapterRoleType.ISCSI };
        var noSuchAdapter = Local("nosuch0", "127.0.0.1", 1500);

        // A reachable loopback partner gives no result. A partner network with an empty address
        // gives one UnablePingDataNetwork. A local adapter that does not exist also gives one, and
        // its message names the partner and adapter as "partner: lo".
        Assert.Empty(await validator.ValidateAsync(Local("lo", "127.0.0.1", 1500), Remote(reachable)));
        var missing = Assert.Single(await validator.ValidateAsync(Local("lo", "127.0.0.1", 1500), Remote(noAddress)));
        Assert.Equal(DtoNetworkValidationState.UnablePingDataNetwork, missing.Result);
        var failed = Assert.Single(await validator.ValidateAsync(noSuchAdapter, Remote(reachable)));
        Assert.Equal(DtoNetworkValidationState.UnablePingDataNetwork, failed.Result);
        Assert.Contains("partner: lo", failed.Message);
    }

    [Fact]
    public void DuplicateDetectorCountsTheAnswersOfOtherHosts()
    {
        var detector = new Arping();

        var taken = detector.DetectDuplicate("10.0.1.77", "ens4", 4, TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(2));
        var free = detector.DetectDuplicate("10.0.1.78", string.Empty, 4, TimeSpan.FromSeconds(0.5), TimeSpan.FromSeconds(2));

        Assert.Equal(4, taken.ExtraPacketsCount);
        Assert.Equal(0, free.ExtraPacketsCount);
        // An interface that does not exist must throw InvalidOperationException instead of
        // returning a count.
        Assert.Throws<InvalidOperationException>(() => detector.DetectDuplicate("10.0.1.77", "nosuch0", 1, TimeSpan.Zero, TimeSpan.Zero));
    }

    [Fact]
    public async Task MtuValidatorReportsEachPartnerNetworkWithAnotherMtu()
    {
        var validator = new MtuValidator(Partner, _ => Partner);
        var same = new DtoHaNetworkConfig { AdapterName = "ens5", Ip = "127.0.0.3", Mtu = 9000, Role = DtoNetworkAdapterRoleType.ISCSI };
        var other = new DtoHaNetworkConfig { AdapterName = "ens6", Ip = "127.0.0.4", Mtu = 1500, Role = DtoNetworkAdapterRoleType.Replica };

        // Against a local MTU of 9000, the 9000 network gives nothing and the 1500 one gives the
        // single result, although it has a different role than the local ISCSI network.
        var result = Assert.Single(await validator.ValidateAsync(Local("lo", "127.0.0.1", 9000), Remote(same, other)));

        Assert.Equal(DtoNetworkValidationState.MtuSizeInconsistencyDetected, result.Result);
        Assert.Equal("ens6", result.AdaptersDescription.TargetNetwork.AdapterName);
    }
}
