/*
 * Runs MiveRelClient jobs through sylerix and swapi against a service that keeps one state file
 * per node address. xUnit builds a new instance per test, so the constructor takes the next port
 * from a shared counter, deletes any old state for it and opens a client. Dispose then closes the
 * client and deletes that state file. Tests that need a second node or an HA partner take more
 * ports from the same counter; Node clears their state before use.
 */
using System.IO;
using System.Threading;
using MiveRel.Service.Client.Common;
using MiveRel.Service.Client.Common.Types;
using MiveRel.Service.Client.SYLERIX;
using sylerix;

namespace StorageClient.Tests;

/// <summary>
/// The client's jobs through sylerix.Server and the P/Invoke layer against the swapi stand-in;
/// each test talks to a node address of its own whose state file (stubs/swapi/swapi.c) it clears.
/// </summary>
public class MiveRelClientTests : IDisposable
{
    /// <summary>
    /// The start port lies between 20000 and 39999 and comes from the process id, which spreads
    /// separate test processes apart. Each use increments first, so the first port used is one
    /// above the start.
    /// </summary>
    private static int _port = 20000 + Environment.ProcessId % 20000;
    /// <summary>
    /// 2^30 = 1,073,741,824 bytes.
    /// </summary>
    private const ulong GiB = 1UL << 30;
    private readonly MiveRelClientFactory _factory = new MiveRelClientFactory();
    private readonly MiverelStorageNodeParam _node;
    private readonly MiveRelClient _client;

    public MiveRelClientTests()
    {
        // Interlocked keeps the shared static counter consistent, giving every node a distinct
        // port.
        _node = Node(Interlocked.Increment(ref _port));
        _client = _factory.CreateClient(_node);
    }

    public void Dispose()
    {
        _client.Dispose();
        // Deletes this test's node state after the client is closed.
        DeleteState(_node.Port);
    }

    private static void DeleteState(int port)
    {
        var file = StateFile(port);
        if (File.Exists(file))
            File.Delete(file);
    }

    private static string StateFile(int port)
    {
        var dir = Environment.GetEnvironmentVariable("SWAPI_STATE_DIR");
        if (string.IsNullOrEmpty(dir))
            dir = Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") is { Length: > 0 } tmp ? tmp : "/tmp", "swapi-state");
        return Path.Combine(dir, $"127.0.0.1_{port}.state");
    }

    private static MiverelStorageNodeParam Node(int port)
    {
        // Clears state left by an earlier run on the same port before the node is used.
        DeleteState(port);
        return new MiverelStorageNodeParam
        {
            Ip = "127.0.0.1", Port = port, Login = "root", Password = "pw", TargetName = $"iqn.test:node{port}",
            StorageName = "imagefile1", Interfaces =
            {
                new MiverelInterface { Ip = "10.0.0.1", Port = 3260, Type = SyncInterfaceType.FullSync },
                new MiverelInterface { Ip = "10.0.1.1", Port = 3260, Type = SyncInterfaceType.Heartbeat }
            }
        };
    }

    /// <summary>
    /// Joins the two 32-bit size halves. For example, 5 GiB = 0x140000000 has sizeHigh 1 and
    /// sizeLow 0x40000000.
    /// </summary>
    private static ulong Size(swapi.ImgDevice d) => ((ulong)d.sizeHigh << 32) | d.sizeLow;

    [Fact]
    public void SimpleVirtualDiskIsCreatedListedResizedAndDeleted()
    {
        // A simple disk gets a target of its own that holds only this device.
        var disk = _client.CreateSimpleVirtualDisk("disk1", "disk1", 5 * GiB, null);

        Assert.Equal(5 * GiB, Size(disk));
        Assert.Equal(_client.Targets.Single().name, disk.targetName);
        Assert.Equal(new[] { "disk1" }, _client.Targets.Single().devices);

        _client.ResizeDevice("disk1", 6 * GiB);
        // Devices returns a general device type, so the cast is needed to read the size fields.
        Assert.Equal(6 * GiB, Size((swapi.ImgDevice)_client.Devices.Single()));

        // Removing the only device also removes its target, leaving both lists empty.
        _client.RemoveDevice("disk1", true);
        Assert.Empty(_client.Devices);
        Assert.Empty(_client.Targets);
    }

    [Fact]
    public void StateIsKeptPerNodeAcrossConnections()
    {
        _client.CreateSimpleVirtualDisk("kept", "kept", GiB, null);

        // A second connection to the same node sees the device, because the state lives in the
        // node's file rather than in the client.
        using (var again = _factory.CreateClient(_node))
            Assert.Equal("kept", again.Devices.Single().name);
        // A new port is a new node, which starts with no devices.
        var otherNode = Node(Interlocked.Increment(ref _port));
        using (var other = _factory.CreateClient(otherNode))
            Assert.Empty(other.Devices);
        DeleteState(otherNode.Port);
    }

    [Fact]
    public void ServiceErrorsComeOutAsClientExceptions()
    {
        _client.CreateSimpleVirtualDisk("disk2", "disk2", 2 * GiB, null);

        // Shrinking from 2 GiB to 1 GiB is refused. The client exception carries the service's
        // message and description and wraps the ServiceException.
        var shrink = Assert.Throws<MiveRelClientException>(() => _client.ResizeDevice("disk2", GiB));
        Assert.Equal("Device size can only grow", shrink.Message);
        Assert.Contains("smaller", shrink.Description);
        Assert.IsType<ServiceException>(shrink.InnerException);

        Assert.Throws<MiveRelClientException>(() => _client.RemoveDevice("missing", false));
        // An empty IP fails while the client is being created.
        Assert.Throws<MiveRelClientException>(() => _factory.CreateClient(new MiverelStorageNodeParam { Ip = "" }));
    }

    [Fact]
    public void HaPartnerIsAddedWithItsChannelsAndRemoved()
    {
        // With no partners passed, the HA device starts with zero partners.
        var ha = _client.CreateHaVirtualDisk("ha1", "ha1", GiB, null, MiverelFailoverType.Heartbeat, SyncJournalMode.Ram,
            null, Array.Empty<MiverelStorageNodeParam>());
        Assert.Equal(0u, ha.partnersCount);
        Assert.Equal(GiB, ((ulong)ha.sizeHigh << 32) | ha.sizeLow);

        var partner = Node(Interlocked.Increment(ref _port));
        var added = _client.AddHaPartner("ha1", partner, SyncJournalMode.DiskFailure, "/journal");

        Assert.Equal(partner.TargetName, added.target);
        var sync = added.syncChannels.Single();
        Assert.Equal(new short[] { 10, 0, 0, 1 }, new[] { sync.ip.b1, sync.ip.b2, sync.ip.b3, sync.ip.b4 });
        Assert.Equal(3260, sync.port);
        Assert.Equal(1, added.hbChannels.Single().ip.b3);
        // DiskFailure journal mode is reported as a file sync journal.
        Assert.Equal(swapi.TypeSyncJournal.File, added.typeSyncJournal);

        var extra = new MiverelInterface { Ip = "10.0.2.1", Port = 3261, Type = SyncInterfaceType.Heartbeat };
        // Adds a second heartbeat channel to the partner's one.
        _client.AddHaPartnerChannel("ha1", partner.TargetName, extra, 1);
        Assert.Equal(2, _client.GetHaPartners("ha1").Single().hbChannels.Length);
        _client.RemoveHaPartnerChannel("ha1", partner.TargetName, extra);

        _client.RemoveHaPartners("ha1", new[] { partner.TargetName }, false);
        Assert.Empty(_client.GetHaPartners("ha1"));

        _client.RemoveDevice("ha1", true);
        Assert.Empty(_client.Devices);
    }

    [Fact]
    public void HaDeviceSettingsReachTheService()
    {
        var partner = Node(Interlocked.Increment(ref _port));
        // The partner given at creation makes partnersCount 1.
        _client.CreateHaVirtualDisk("ha2", "ha2", GiB, null, MiverelFailoverType.NodeMajority, SyncJournalMode.Ram, null, new[] { partner });

        _client.SetSyncPriority("ha2", 70);
        _client.SwitchMaintenanceMode("ha2", true, false);
        // Sets both the sync strategy and the journal directory checked below.
        _client.ChangeSyncJournal("ha2", SyncJournalMode.DiskContinuous, "/journal");
        _client.SyncHaDevice("ha2", swapi.HaSyncType.Full, partner.TargetName);

        var ha = (swapi.HaDevice)_client.Devices.Single(d => d.name == "ha2");
        Assert.Equal(70u, ha.syncTrafficShare);
        Assert.Equal(swapi.HaMnModeStatus.On, ha.maintenanceMode);
        Assert.Equal(swapi.TypeSyncStrategy.Continous, ha.typeSyncStrategy);
        Assert.Equal("/journal", ha.pathDirSyncJournal);
        Assert.Equal(swapi.HaSyncStatus.Synchronized, ha.syncStatus);
        Assert.Equal(swapi.HaFailoverType.NodeMajority, ha.failoverType);
        Assert.Equal(1u, ha.partnersCount);
        // A priority of 101 is refused, while 70 was accepted above.
        Assert.Throws<MiveRelClientException>(() => _client.SetSyncPriority("ha2", 101));
    }

    [Fact]
    public void IscsiAccessRuleIsAddedAndRemoved()
    {
        _client.AddIscsiAclRule("deny-host", "iqn.host:1", "iqn.target:1", swapi.AclAction.Deny);

        var rule = _client.IscsiAclRules.Single();
        Assert.Equal(new[] { "iqn.host:1" }, rule.sources);
        Assert.Equal(new[] { "iqn.target:1" }, rule.targets);
        Assert.Equal(swapi.AclAction.Deny, rule.action);

        _client.RemoveIscsiAclRule(rule.id);
        Assert.Empty(_client.IscsiAclRules);
    }

    [Fact]
    public void VtlTapesAreCreatedWriteProtectedMovedAndDeleted()
    {
        // Uses the first pattern the service lists.
        var vtl = _client.CreateVtlDevice(_client.VtlPatterns.First(), "vtl1", "vtl1", null);
        Assert.NotNull(vtl.targetName);

        _client.CreateVtlTapes("vtl1", swapi.TapeType.LTO5, "TAPE01", 1, 1024);
        // Three tapes in all: TAPE01 and two more with no barcode given. Once TAPE01 goes to the
        // shelf, two remain in tapesinfo.
        _client.CreateVtlTapes("vtl1", swapi.TapeType.LTO5, null, 2, 1024);
        _client.WriteProtectVtlTape("vtl1", "TAPE01", true);
        _client.MoveVtlTapeToShelf("vtl1", "TAPE01");

        vtl = (swapi.VtlDevice)_client.Devices.Single();
        Assert.Equal(2, vtl.tapesinfo.Length);
        var shelved = vtl.offlineshelf.Single();
        Assert.Equal("TAPE01", shelved.barcode);
        // The READONLY_PROTECTED bit must be set in the shelved tape's state, so write protection
        // is kept on the shelf.
        Assert.NotEqual(0, shelved.state & (long)swapi.OfflineShelfState.READONLY_PROTECTED);

        _client.MoveVtlTapeToSlot("vtl1", "TAPE01", 7);
        Assert.Equal("TAPE01", _client.ListVtlSlots("vtl1").Single(s => s.key == 7).val.barcode);
        // Moving the tape back into slot 7 keeps its write protection.
        Assert.True(((swapi.VtlDevice)_client.Devices.Single()).tapesinfo.Single(t => t.barcode == "TAPE01").writeProtected);

        // The barcodes are collected into a list before any delete, so the loop does not depend on
        // the device as it changes.
        foreach (var tape in ((swapi.VtlDevice)_client.Devices.Single()).tapesinfo.Select(t => t.barcode).ToList())
            _client.DeleteVtlTape("vtl1", tape);
        Assert.Empty(((swapi.VtlDevice)_client.Devices.Single()).tapesinfo);

        _client.RemoveDevice("vtl1", true);
        Assert.Empty(_client.Targets);
    }

    [Fact]
    public void NoLicenceIsReportedAndEveryLicenceFileIsRefused()
    {
        // A fresh node reports no valid licence and no features.
        Assert.False(_client.License.valid);
        Assert.Equal(LicenseFeature.None, _client.LicenseFeatures);

        // An empty temp file serves as the licence file; both setting and checking it fail.
        var file = Path.GetTempFileName();
        try
        {
            Assert.Equal("The license file is not valid", Assert.Throws<MiveRelClientException>(() => _client.SetLicense(file)).Message);
            Assert.Throws<MiveRelClientException>(() => _client.CheckLicense(file));
        }
        finally
        {
            File.Delete(file);
        }
        // Removing fails too, since no licence was ever installed.
        Assert.Throws<MiveRelClientException>(() => _client.RemoveLicense());
    }
}
