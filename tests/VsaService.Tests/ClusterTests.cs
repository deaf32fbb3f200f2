/*
 * Tests cluster membership between the fixture's VSA service node and a partner node. StartPartner
 * copies the test program into a new state folder, starts it on a port of its own and logs in to
 * it as administrator. Join asks the fixture's node to add that partner through
 * api/v1/managedappliances. One test goes through join, refused joins, mutual removal and forced
 * removal step by step. The other tests run inside WithPartner, which joins a partner and always
 * removes it afterwards, so the node is left with itself alone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json.Linq;
using Tests.Shared;
using Xunit;

namespace VsaService.Tests;

/// <summary>
/// Cluster join: a partner node (a second VSA service, a copy of the program in a folder of its own with its own port,
/// settings and state) is joined to the fixture's node with the credentials of its administrator.
/// </summary>
[Collection(VsaServiceCollection.Name)]
public class ClusterTests
{
    /// <summary>
    /// The shared fixture of the collection. Every call to the cluster goes to its node.
    /// </summary>
    private readonly VsaServiceFixture _service;

    public ClusterTests(VsaServiceFixture service) => _service = service;

    /// <summary>
    /// Sends the partner's address and the administrator name to the fixture's node and returns
    /// what Finished makes of the reply body. Callers read its "status".
    /// </summary>
    private JToken Join(string password)
        => _service.Finished(_service.Call(HttpMethod.Post, "api/v1/managedappliances",
            new { ip = $"127.0.0.1:{Port}", userName = VsaServiceFixture.AdminName, password }).Body);

    /// <summary>
    /// Reads the node list's "rows" from whichever node the client points at, blocking until the
    /// reply arrives.
    /// </summary>
    private static JArray Nodes(HttpClient client)
        => (JArray)JObject.Parse(client.GetStringAsync("api/v1/managedappliances").Result)["rows"];

    /// <summary>
    /// Starts a partner node from a copy of the program in a new state folder; a client logged in to it as its administrator.
    /// </summary>
    private (ServiceProcess Process, HttpClient Client, string State) StartPartner()
    {
        // Each partner gets a new folder under the fixture's state, named with eight hex
        // characters of a new GUID.
        var state = Path.Combine(_service.State, "partner-" + Guid.NewGuid().ToString("N")[..8]);
        var folder = Path.Combine(state, "program");
        foreach (var file in Directory.EnumerateFiles(AppContext.BaseDirectory, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(folder, Path.GetRelativePath(AppContext.BaseDirectory, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // The copy keeps the layout relative to the program folder. File.Copy throws if a
            // target already exists, and the new folder rules that out.
            File.Copy(file, target);
        }
        var process = _service.StartNode(folder, state, Port, _service.NodeEnvironment(state));
        var client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}/") };
        // Logs in to the partner itself, not through the fixture's node.
        var token = JObject.Parse(client.PostAsync("api/v1/account/login",
            VsaServiceFixture.Json(new { username = VsaServiceFixture.AdminName, password = VsaServiceFixture.AdminPassword })).Result.Content.ReadAsStringAsync().Result);
        // AuthenticationHeaderValue.Parse reads the whole accessToken string as a header value,
        // scheme included.
        client.DefaultRequestHeaders.Authorization = System.Net.Http.Headers.AuthenticationHeaderValue.Parse((string)token["accessToken"]);
        return (process, client, state);
    }

    /// <summary>
    /// Every partner listens on this one port. That is why each test disposes its partner process
    /// before another partner can start.
    /// </summary>
    private static readonly int Port = VsaServiceFixture.Port + 10;

    [Fact]
    public void Join_NodesListEachOther_PartnerServedThroughNode_MutualAndForcedRemoval()
    {
        var (process, partnerClient, state) = StartPartner();
        string partnerId;
        using (process)
        using (partnerClient)
        {
            // Before the join, each node lists only itself; Single throws otherwise.
            var localId = (string)Nodes(_service.Client).Single()["id"];
            partnerId = (string)Nodes(partnerClient).Single()["id"];

            // A wrong password faults the join task and leaves the node list unchanged.
            Assert.Equal("Faulted", (string)Join("wrong")["status"]);
            Assert.Single(Nodes(_service.Client));

            Assert.Equal("RanToCompletion", (string)Join(VsaServiceFixture.AdminPassword)["status"]);
            var partnerRow = Nodes(_service.Client).Single(n => (string)n["id"] == partnerId);
            Assert.False((bool)partnerRow["local"]);
            Assert.Equal($"127.0.0.1:{Port}", (string)partnerRow["ip"]);
            // A partner that has just joined has a null availability_status. The assertions after
            // the partner is stopped expect a value there.
            Assert.Equal(JTokenType.Null, partnerRow["availability_status"].Type);
            Assert.Equal(new[] { localId, partnerId }.OrderBy(i => i), Nodes(partnerClient).Select(n => (string)n["id"]).OrderBy(i => i));
            // Joining a partner that is already a member faults.
            Assert.Equal("Faulted", (string)Join(VsaServiceFixture.AdminPassword)["status"]);

            // The partner's disks, users and events are read by the node with the partner's trust of its certificate.
            Assert.Contains(_service.Call(HttpMethod.Get, "api/v1/disks?nodeId=" + partnerId).Body["rows"], d => (string)d["name"] == "sdb");
            var users = _service.Call(HttpMethod.Get, "api/v1/users?nodeId=" + partnerId).Body["rows"];
            Assert.Contains(users, u => (string)u["username"] == VsaServiceFixture.AdminName);
            var events = _service.Call(HttpMethod.Get, $"api/v1/events/pages?nodeId={partnerId}&PageSize=10&PageNumber=1").Body["rows"];
            // The partner's events mention the fixture's address, so the partner recorded the join
            // made from that node.
            Assert.Contains(events, e => ((string)e["message"]).Contains($"127.0.0.1:{VsaServiceFixture.Port}"));

            var removal = _service.Finished(_service.Call(HttpMethod.Delete, "api/v1/managedappliances", new { applianceId = partnerId, mutualRemove = true }).Body);
            Assert.Equal("RanToCompletion", (string)removal["status"]);
            Assert.Single(Nodes(_service.Client));
            // The partner drops the node after the node has dropped it, so its list is polled up
            // to 20 times, 500 ms apart (10 s in all).
            for (var i = 0; i < 20 && Nodes(partnerClient).Count > 1; i++)
                Thread.Sleep(500);
            Assert.Single(Nodes(partnerClient));
            Assert.Empty(Directory.EnumerateFiles(Path.Combine(state, "partners")));

            // After the mutual removal the same partner can join again. It stays joined until its
            // process is disposed below.
            Assert.Equal("RanToCompletion", (string)Join(VsaServiceFixture.AdminPassword)["status"]);
        }

        // A partner that no longer answers is listed with its error; a forced removal of the node the route names leaves it out all the same.
        Assert.Equal("Faulted", (string)_service.Finished(_service.Call(HttpMethod.Delete, "api/v1/storage/nodes/nosuchnode/remove", new { forceRemove = true }).Body)["status"]);
        // Once its process has ended, the partner is still listed, now with a non-null
        // availability_status.
        Assert.NotEqual(JTokenType.Null, Nodes(_service.Client).Single(n => (string)n["id"] == partnerId)["availability_status"].Type);
        var forced = _service.Finished(_service.Call(HttpMethod.Delete, $"api/v1/storage/nodes/{partnerId}/remove", new { mutualRemove = true, forceRemove = true }).Body);
        Assert.Equal("RanToCompletion", (string)forced["status"]);
        Assert.Single(Nodes(_service.Client));
    }
    /// <summary>
    /// Joins a new partner node for the test and leaves it out afterwards; the partner's id and a client of the partner.
    /// </summary>
    private void WithPartner(Action<string, HttpClient> test)
    {
        var (process, partner, _) = StartPartner();
        using (process)
        using (partner)
        {
            Assert.Equal("RanToCompletion", (string)Join(VsaServiceFixture.AdminPassword)["status"]);
            // The partner's id is the row its own list marks as local.
            var partnerId = (string)Nodes(partner).Single(n => (bool)n["local"])["id"];
            try
            {
                test(partnerId, partner);
            }
            finally
            {
                // Mutual and forced removal runs even when the test fails, so the next test starts
                // from a node with no partner. Its result is not checked.
                _service.Finished(_service.Call(HttpMethod.Delete, "api/v1/managedappliances", new { applianceId = partnerId, mutualRemove = true, forceRemove = true }).Body);
            }
        }
    }

    [Fact]
    public void PartnerStorageVirtualDisksVtlAndNetwork_ChangedThroughTheNode_OnThePartner_AllNodeListsHoldBoth()
    {
        WithPartner((partnerId, partner) =>
        {
            // A name unique to this run, so volumes, disks and libraries from earlier runs don't
            // match.
            var name = "p" + Guid.NewGuid().ToString("N")[..8];
            // Run and Rows go through the fixture's node; Own asks the partner directly, which
            // shows where each change landed.
            string Run(HttpMethod method, string path, object body) => _service.RunTask(method, path, body);
            JArray Own(string path) => (JArray)JObject.Parse(partner.GetStringAsync(path).Result)["rows"];
            JArray Rows(string path) => (JArray)_service.Call(HttpMethod.Get, path).Body["rows"];

            Assert.Contains("RanToCompletion", Run(HttpMethod.Post, "api/v1/disks/rescan", new { nodesIds = new[] { partnerId } }));
            // A RAID 1 pool on the partner's disks sdb and sdc. Own then shows it is the partner's
            // single pool.
            Run(HttpMethod.Post, "api/v1/pools", new { pools = new[] { new { nodeId = partnerId, poolType = "mdadm_raid_1", numberOfGroups = 1, disksId = new[] { "sdb", "sdc" } } } });
            var pool = (string)Own("api/v1/pools?nodeId=" + partnerId).Single()["id"];
            Run(HttpMethod.Post, "api/v1/volumes", new { volumes = new[] { new { poolIds = new[] { pool }, name, sizeBytes = 1L << 30, nodeId = partnerId } } });
            var volume = (string)Own("api/v1/volumes?nodeId=" + partnerId).Single(v => (string)v["volumeName"] == name)["id"];
            Assert.Contains("RanToCompletion", Run(HttpMethod.Put, "api/v1/volumes/assignUser", new { volumeId = volume, userName = VsaServiceFixture.AdminName, nodeId = partnerId }));
            Run(HttpMethod.Delete, "api/v1/volumes", new { volumes = new[] { new { volumeId = volume, nodeId = partnerId } } });
            Assert.Empty(Own("api/v1/volumes?nodeId=" + partnerId));
            Run(HttpMethod.Delete, "api/v1/pools", new { poolId = pool, nodeId = partnerId });
            Assert.Empty(Own("api/v1/pools?nodeId=" + partnerId));

            // One virtual disk of 1 GiB (1L << 30) is made on the partner and one on the local
            // node. The node's list must hold both names.
            Run(HttpMethod.Post, "api/v1/virtualdisks/simple/create", new { name, size_bytes = 1L << 30, nodes = new[] { new { node_id = partnerId, priority = 1 } } });
            var local = (string)Nodes(_service.Client).Single(n => (bool)n["local"])["id"];
            Run(HttpMethod.Post, "api/v1/virtualdisks/simple/create", new { name = name + "l", size_bytes = 1L << 30, nodes = new[] { new { node_id = local, priority = 1 } } });
            var disk = (string)Own("api/v1/virtualdisks?nodeId=" + partnerId).Single(d => (string)d["volume_name"] == name)["id"];
            Assert.Subset(Rows("api/v1/virtualdisks").Select(d => (string)d["volume_name"]).ToHashSet(), new HashSet<string> { name, name + "l" });
            // Grows the partner's disk to 2 GiB (2L << 30), which the partner then reports as its
            // capacity.
            Run(HttpMethod.Post, "api/v1/virtualdisks/" + disk, new { nodeId = partnerId, name, newSizeBytes = 2L << 30 });
            Assert.Equal(2L << 30, (long)Own("api/v1/virtualdisks?nodeId=" + partnerId).Single(d => (string)d["id"] == disk)["capacity_bytes"]);
            // Adding an HA partner is refused because the licence has no HA flag.
            Assert.Contains("The license do not have HA flag.", Run(HttpMethod.Post, "api/v1/virtualdisks/ha/addPartner",
                new { nodeId = partnerId, diskId = disk, nodes = new[] { new { node_id = partnerId, priority = 1 } } }));
            Run(HttpMethod.Delete, "api/v1/virtualdisks", new { nodeId = partnerId, virtualVolumeName = name });
            Assert.Empty(Own("api/v1/virtualdisks?nodeId=" + partnerId));

            // A library on each node: tapes asked for the partner's through the node land in the partner's alone.
            Run(HttpMethod.Post, "api/v1/vtl", new { nodeId = local, vtlDeviceName = name + "v", libraryType = "IBM_TS03584_LTO7" });
            Run(HttpMethod.Post, "api/v1/vtl", new { nodeId = partnerId, vtlDeviceName = name, libraryType = "IBM_TS03584_LTO7" });
            var vtl = (string)Own("api/v1/vtl?nodeId=" + partnerId).Single()["id"];
            Assert.Contains(Rows("api/v1/vtl"), d => (string)d["id"] == vtl);
            // The tapes are asked for by the partner library's id through the node. The partner's
            // library then holds 2 tapes and the local library none.
            Run(HttpMethod.Post, $"api/v1/vtl/{vtl}/tapes", new { lTOGeneration = 7, numberOfTapes = 2 });
            Assert.Equal(2, Own("api/v1/vtl?nodeId=" + partnerId).Single()["tapesInfo"].Count());
            var localVtl = Rows("api/v1/vtl?nodeId=" + local).Single(d => (string)d["name"] == name + "v");
            Assert.Empty(localVtl["tapesInfo"]);
            Run(HttpMethod.Delete, $"api/v1/vtl/{localVtl["id"]}", new { nodeId = local, vtlId = (string)localVtl["id"], removeData = true });
            Run(HttpMethod.Delete, $"api/v1/vtl/{vtl}", new { nodeId = partnerId, vtlId = vtl, removeData = true });
            Assert.Empty(Own("api/v1/vtl?nodeId=" + partnerId));

            var adapters = Rows("api/v1/network/adapters?nodeId=" + partnerId);
            // Adapters listed through the node match the partner's own list, name by name and in
            // the same order.
            Assert.Equal(Own("api/v1/network/adapters?nodeId=" + partnerId).Select(a => (string)a["name"]), adapters.Select(a => (string)a["name"]));
            Assert.Equal(adapters.Count, Rows("api/v1/network/adapters/checkRdmaSupport?nodeId=" + partnerId).Count);
            var adapter = (string)adapters.First(a => (string)a["role"] == "unassigned")["name"];
            // Gives the first unassigned adapter the iscsi role with a static address, which the
            // partner then reports as its ipAddress.
            Run(HttpMethod.Post, "api/v1/network/adapters", new { nodeNetworkAdapterSettings = new[] { new { nodeId = partnerId, adapterSettings = new[] { new
                { name = adapter, enabled = true, role = "iscsi", mtu = 1500, ipV4Settings = new { dhcpEnabled = false, ip = "192.0.2.41", subnetMask = "255.255.255.0" } } } } } });
            Assert.Equal("192.0.2.41", (string)Own("api/v1/network/adapters?nodeId=" + partnerId).Single(a => (string)a["name"] == adapter)["ipAddress"]);
        });
    }

    [Fact]
    public void NodeInfo_CarriesTheAdaptersAndHardwareOfBothNodes()
    {
        WithPartner((partnerId, partner) =>
        {
            var nodes = (JArray)_service.Call(HttpMethod.Get, "api/v1/managedappliances?includeHardwareInfo=true").Body["rows"];
            // With a partner joined, the list holds exactly two nodes. Each has a management
            // adapter, a CPU count above 0 and a memory size above 0.
            Assert.Equal(2, nodes.Count);
            Assert.All(nodes, n => Assert.Contains(n["networkAdapters"], a => (string)a["role"] == "management"));
            Assert.All(nodes, n => Assert.True((int)n["hardware"]["cPU"] > 0 && (long)n["hardware"]["memorySizeBytes"] > 0));
        });
    }
}
