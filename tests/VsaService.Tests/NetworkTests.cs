/*
 * Drives the node network routes of the shared service fixture: it lists adapters and their RDMA
 * support, changes an unassigned adapter's address and role, and validates an HA network layout.
 * The helpers look up the first managed appliance's id each time they are used. Settings are
 * posted as tasks through RunTask, and the tests search the text it returns for the outcome.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace VsaService.Tests;

/// <summary>
/// The node network jobs through the service's routes, on the network stand-ins (stubs/network: nmcli, ethtool,
/// iface_params, ping): adapters, their address and role, RDMA support and the HA network validation.
/// </summary>
[Collection(VsaServiceCollection.Name)]
public class NetworkTests
{
    private readonly VsaServiceFixture _service;

    public NetworkTests(VsaServiceFixture service) => _service = service;

    /// <summary>
    /// Takes row 0 of the appliance list as the node to act on, and makes a fresh GET on every
    /// access.
    /// </summary>
    private string NodeId => (string)_service.Call(HttpMethod.Get, "api/v1/managedappliances").Body["rows"][0]["id"];

    private JArray Adapters() => (JArray)_service.Call(HttpMethod.Get, "api/v1/network/adapters").Body["rows"];

    private string Run(string path, object body) => _service.RunTask(HttpMethod.Post, path, body);

    /// <summary>
    /// Builds an adapter-settings body for one adapter of that node, with the iscsi role, MTU 1500
    /// and a static IPv4 address in a /24 mask. Passing null for enabled sends no true value, and
    /// the refusal case depends on that.
    /// </summary>
    private object Settings(string adapter, bool? enabled, string ip) => new
    {
        nodeNetworkAdapterSettings = new[] { new { nodeId = NodeId, adapterSettings = new[] { new
        {
            name = adapter, enabled, role = "iscsi", mtu = 1500, ipV4Settings = new { dhcpEnabled = false, ip, subnetMask = "255.255.255.0" }
        } } } }
    };

    [Fact]
    public void Adapters_Listed_WithTheirRdmaSupport()
    {
        var adapters = Adapters();
        Assert.Contains(adapters, a => (string)a["role"] == "management" && a["ipAddress"].Type == JTokenType.String);
        var rdma = (JArray)_service.Call(HttpMethod.Get, "api/v1/network/adapters/checkRdmaSupport").Body["rows"];
        Assert.Equal(adapters.Select(a => (string)a["name"]).OrderBy(n => n), rdma.Select(r => (string)r["adapterName"]).OrderBy(n => n));
    }

    [Fact]
    public void AdapterAddressAndRole_Changed_DisabledAdapterRefused()
    {
        // First throws when no adapter has the unassigned role, so the test fails before it
        // changes anything.
        var adapter = (string)Adapters().First(a => (string)a["role"] == "unassigned")["name"];
        // Until enabled is true, the change is refused with the disabled-adapter message. The same
        // address is then applied with the adapter enabled, and the listing must show the new
        // address and role.
        Assert.Contains("Network adapter is disabled.", Run("api/v1/network/adapters", Settings(adapter, null, "192.0.2.40")));

        Run("api/v1/network/adapters", Settings(adapter, true, "192.0.2.40"));
        var changed = Adapters().Single(a => (string)a["name"] == adapter);
        Assert.Equal("192.0.2.40", (string)changed["ipAddress"]);
        Assert.Equal("iscsi", (string)changed["role"]);
    }

    [Fact]
    public void HaNetworkConfig_ValidPasses_DuplicateAddressRejected()
    {
        // Builds two networks on the same node: lo at a fixed address, plus a second adapter whose
        // name and address vary per case.
        object Config(string secondAdapter, string secondIp) => new
        {
            nodes = new[] { new { nodeId = NodeId, networks = new[]
            {
                new { adapterName = "lo", role = "iscsi", ip = "127.0.1.1", mask = "255.255.255.0", mtu = 1500 },
                new { adapterName = secondAdapter, role = "iscsi", ip = secondIp, mask = "255.255.255.0", mtu = 1500 }
            } } }
        };
        JToken Results(string secondAdapter, string secondIp) => JToken.Parse(Run("api/v1/network/ha/validateNetworkConfig", Config(secondAdapter, secondIp)))["result"]["value"];
        Assert.Equal("Valid", (string)Results("lo", "127.0.1.2")[0]["result"]);
        var duplicate = Results((string)Adapters()[0]["name"], "127.0.1.1")[0];
        Assert.Equal("AdaptersHaveSameIp", (string)duplicate["result"]);
        Assert.Contains("have the same IP address", (string)duplicate["message"]);
    }
}
