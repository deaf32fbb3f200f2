using System.Collections.Generic;
using System.IO;
using System.Threading;
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.VTL;
using LanroLia.Storage.Management.MiveRel;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.ISCSI;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using LanroLia.Storage.Management.Types;
using MiveRel.Service.Client.Common.Types;

namespace StorageClient.Tests;

/// <summary>
/// 031's iSCSI, HA and VTL jobs (MiveRelStorage, ISCSIManagment, the VTL service) over the client
/// and the swapi stand-in; each test uses node addresses of its own.
/// </summary>
public class MiveRelStorageTests : IDisposable
{
    /// <summary>
    /// Shared by all instances and advanced only through Interlocked.Increment, so each node gets
    /// its own port. The base is in 40000..59999; with process id 12345 it is 52345, and the first
    /// node takes 52346. This keeps clear of the 30000..39999 partner port used by the engine
    /// tests.
    /// </summary>
    private static int _port = 40000 + Environment.ProcessId % 20000;
    /// <summary>
    /// One gibibyte, 2^30 bytes; disk and cache sizes below are multiples of it.
    /// </summary>
    private const long GiB = 1L << 30;
    /// <summary>
    /// Every port handed out by AddNode, kept so Dispose can remove each node's state file,
    /// partners included.
    /// </summary>
    private readonly List<int> _ports = new List<int>();
    /// <summary>
    /// ISCSIManagment wraps this same object, so disks made through _iscsi are seen by later
    /// _storage calls.
    /// </summary>
    private readonly MiveRelStorage _storage = new MiveRelStorage(new MiverelClientFactoryProvider());
    private readonly ISCSIManagment _iscsi;
    /// <summary>
    /// Uid of the node registered in the constructor; most tests create their disks on it.
    /// </summary>
    private readonly string _nodeId;

    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts with its own node and an
    /// emptied state file.
    /// </summary>
    public MiveRelStorageTests()
    {
        _iscsi = new ISCSIManagment(_storage);
        _nodeId = AddNode();
    }

    /// <summary>
    /// Removes the state file of every port used during the test, HA partner nodes included.
    /// </summary>
    public void Dispose() => _ports.ForEach(DeleteState);

    private static void DeleteState(int port)
    {
        // The state folder is SWAPI_STATE_DIR when set and non-empty. Otherwise it is swapi-state
        // under TMPDIR, or under /tmp when TMPDIR is unset or empty. The file name joins address
        // and port, so each node's state is one file.
        var dir = Environment.GetEnvironmentVariable("SWAPI_STATE_DIR") is { Length: > 0 } d ? d
            : Path.Combine(Environment.GetEnvironmentVariable("TMPDIR") is { Length: > 0 } tmp ? tmp : "/tmp", "swapi-state");
        // File.Delete does not fail on a missing file but does fail on a missing folder, hence the
        // folder check.
        if (Directory.Exists(dir)) File.Delete(Path.Combine(dir, $"127.0.0.1_{port}.state"));
    }

    private string AddNode()
    {
        // Incremented before use, so the first node gets base + 1.
        int port = Interlocked.Increment(ref _port);
        _ports.Add(port);
        // Clears state left by an earlier run on the same port, so the node starts with no
        // devices.
        DeleteState(port);
        // Registers the node with one SYNC interface at 10.0.0.1. The channel test later expects
        // no sync channels once the partner's channels are replaced.
        var result = _storage.AddStorageNode(new DtoCreationStorageNode
        {
            Ip = "127.0.0.1", Port = port, Login = "root", Password = "pw",
            SyncInterfaces = new[] { new DtoSyncInterface(DtoSyncInterfaceType.SYNC, "10.0.0.1") }
        }, null, null);
        // Stops the test here if the node cannot be added, instead of in a later, less clear step.
        Assert.True(result.Successfully);
        return result.ResultValue.Uid;
    }

    /// <summary>
    /// Makes a 1 GiB HA disk with an empty partner list, blocking on the task; without partners it
    /// reports LimitedAvailability.
    /// </summary>
    private StorageVirtualVolume CreateHaDisk(string name) =>
        _iscsi.CreateHaVirtualDiskAsync(new HAVirtualDiskCreationParams { Name = name, SizeBytes = GiB },
            new List<MiverelStorageNodeParam>(), null).GetAwaiter().GetResult();

    [Fact]
    public void SimpleVirtualDiskIsCreatedListedResizedAndDeleted()
    {
        // Uses MiveRelStorage.LocalNodeId, not _nodeId; the listing then holds exactly one disk
        // with one appliance, and deletion through _nodeId succeeds.
        var volume = _iscsi.CreateSimpleVirtualDisk(MiveRelStorage.LocalNodeId,
            new HAVirtualDiskCreationParams { Name = "disk1", SizeBytes = GiB }, null).GetAwaiter().GetResult();
        Assert.Equal(GiB, volume.Capacity);
        Assert.Equal(AvailabilityType.Simple, volume.Availability);
        Assert.Equal(volume.Id, _iscsi.VirtualDisks.Single().Appliances.Single().VirtualDiskId);

        // Resize is by disk id and reports success as a bool; the listing then shows 2 × 2^30 =
        // 2147483648 bytes as a ulong.
        Assert.True(_iscsi.ChangeDiskSizeAsync(new VirtualVolumeEditParams { DiskId = volume.Id, NewSizeBytes = 2 * GiB }, null).Result);
        Assert.Equal(2UL * (ulong)GiB, _iscsi.VirtualDisks.Single().Appliances.Single().SizeBytes);

        // Deletion is by volume name, not id; afterwards no virtual disk remains.
        Assert.True(_iscsi.DeleteVirtualVolume(_nodeId, new VirtualVolumeDeleteParams { VirtualVolumeName = "disk1" }, null).Result.Successfully);
        Assert.Empty(_iscsi.VirtualDisks);
    }

    [Fact]
    public void ServiceFailuresBecomeTheResultsCallersRead()
    {
        // Removing a device the node lacks returns a failed result, not an exception: status
        // kStatusError and a message naming the device.
        var removed = _storage.RemoveStorage(_nodeId, new SWDevice { Name = "missing" }, true);
        Assert.False(removed.Successfully);
        Assert.Equal(EStatus.kStatusError, removed.Status);
        Assert.Contains("missing", removed.Message);

        // A 1 GiB disk asked to become GiB / 2, 512 MiB: shrinking is refused with false.
        Assert.False(_storage.ChangeDiskSize(
            _iscsi.CreateSimpleVirtualDisk(_nodeId, new HAVirtualDiskCreationParams { Name = "d", SizeBytes = GiB }, null).Result.Id, GiB / 2));
        // Unlike the calls above, an unknown node id throws instead of returning a result.
        Assert.Throws<InvalidOperationException>(() => _storage.GetNode("unknown"));
    }

    [Fact]
    public void CacheBeyondTheNodesFreeMemoryIsRefused()
    {
        // A disk without cache asks for no RAM, so the check passes.
        _iscsi.CreateSimpleVirtualDisk(_nodeId, new HAVirtualDiskCreationParams { Name = "plain", SizeBytes = GiB }, null).Wait();
        _storage.CheckRAMForCache(_iscsi.VirtualDisks);

        // A write-back cache of 2^30 MB, 1073741824 MB, exceeds what the node reports free, so the
        // same check now throws.
        _iscsi.CreateSimpleVirtualDisk(_nodeId, new HAVirtualDiskCreationParams
        {
            Name = "cached", SizeBytes = GiB, CacheMode = LanroLia.Storage.Management.Storage.VirtualVolume.CacheMode.WB, CacheSizeMb = 1L << 30
        }, null).Wait();
        Assert.Throws<InvalidOperationException>(() => _storage.CheckRAMForCache(_iscsi.VirtualDisks));
    }

    [Fact]
    public void StorageServiceLicenceIsReportedAbsentAndFilesRefused()
    {
        // GetTempFileName creates an empty file. It is reported as not a valid licence and
        // SetLicense refuses it; the file is removed afterwards.
        var file = Path.GetTempFileName();
        Assert.False(_storage.ValidateLicense(_nodeId, file).Valid);
        Assert.False(_storage.SetLicense(_nodeId, file));
        File.Delete(file);
    }

    [Fact]
    public void HaPartnerIsAddedSynchronizedAndRemoved()
    {
        var volume = CreateHaDisk("ha1");
        Assert.Equal(AvailabilityType.LimitedAvailability, volume.Availability);
        // The partner is a second node on its own port, turned into the parameter form
        // AddHaPartnerAsync takes.
        var partner = MiveRelStorage.ToNodeParam(_storage.GetNode(AddNode()));

        // The result names the same device, and the disk then lists two appliances, one per node.
        var result = _iscsi.AddHaPartnerAsync(new DtoAddHaPartnerParams { NodeId = _nodeId, DiskId = volume.Id }, new[] { partner }, volume, null).Result;
        Assert.Equal(volume.Id, result.DeviceId);
        var disk = _iscsi.VirtualDisks.Single(d => d.VolumeName == "ha1");
        Assert.Equal(2, disk.Appliances.Count);

        // Sync starts on the first node by disk id. The partner is marked synchronized by its own
        // node id and the device name ha1.
        _iscsi.SyncHaDevice(new DtoHaSynchronizationParams { NodeId = _nodeId, DiskId = volume.Id }, null);
        _iscsi.MarkSynchronized(new DtoHaSynchronizationParams { NodeId = partner.Id, DiskId = "ha1" }, null);

        // Partners are removed by target name; the first node then lists no partners for ha1.
        _iscsi.RemoveHaPartnerAsync(new DtoDeleteHaPartnerParams { DiskId = volume.Id, PartnerTargetNames = new[] { partner.TargetName } }, volume, null).Wait();
        Assert.Empty(_storage.Execute(_nodeId, c => c.GetHaPartners("ha1")));
    }

    [Fact]
    public void HaChannelsAreReplacedForThePartner()
    {
        var volume = CreateHaDisk("ha2");
        var partner = MiveRelStorage.ToNodeParam(_storage.GetNode(AddNode()));
        _iscsi.AddHaPartnerAsync(new DtoAddHaPartnerParams { NodeId = _nodeId }, new[] { partner }, volume, null).Wait();

        _storage.ChangeHaCommunicationChannels(_iscsi.VirtualDisks.Single(d => d.VolumeName == "ha2"), new[]
        {
            new IscsiHaCommunicationChannelsConfig
            {
                NodeId = partner.Id,
                HaCommunicationChannels = new[] { new HaCommunicationChannel { Ip = "10.0.5.2", Port = 3260, Type = HaChannelType.Heartbeat } }
            }
        });
        var partnerInfo = _storage.Execute(_nodeId, c => c.GetHaPartners("ha2")).Single();
        Assert.Empty(partnerInfo.syncChannels);
        var ip = partnerInfo.hbChannels.Single().ip;
        // The address comes back as four bytes, joined here into dotted form for the comparison.
        Assert.Equal("10.0.5.2", $"{ip.b1}.{ip.b2}.{ip.b3}.{ip.b4}");
    }

    [Fact]
    public void HaSettingsReachTheDevice()
    {
        var volume = CreateHaDisk("ha3");
        // FasterSynchronization is expected to appear on the device as a syncTrafficShare of 75.
        _iscsi.EditHaSynchronizationPriority(new DtoEditHaSyncPriority { NodeId = _nodeId, DiskId = volume.Id, SyncPriority = MiverelSyncPriority.FasterSynchronization });
        _iscsi.SwitchMaintenanceModeAsync(new DtoEditMaintenanceMode { NodeId = _nodeId, DiskId = volume.Id, State = true }).Wait();
        _storage.ChangeHaSyncStrategy(new DtoStorageChangeSyncStrategyParams
        {
            NodeId = _nodeId, DiskId = volume.Id, NewType = SynchronizationJournalType.DiskContinuous,
            Nodes = new[] { new DtoNodeSyncJournal { NodeId = _nodeId, SynchronizationJournalVolumeId = "1", Path = "/journal" } }
        });

        // Reads the swapi HaDevice behind the volume to confirm the priority, maintenance mode and
        // journal path were applied.
        var ha = (sylerix.swapi.HaDevice)_storage.FindDevice(volume.Id).Device;
        Assert.Equal(75u, ha.syncTrafficShare);
        Assert.Equal(sylerix.swapi.HaMnModeStatus.On, ha.maintenanceMode);
        Assert.Equal("/journal", ha.pathDirSyncJournal);
        // An Unknown priority is rejected with ArgumentOutOfRangeException rather than applied.
        Assert.Throws<ArgumentOutOfRangeException>(() => _iscsi.EditHaSynchronizationPriority(
            new DtoEditHaSyncPriority { NodeId = _nodeId, DiskId = volume.Id, SyncPriority = MiverelSyncPriority.Unknown }));
    }

    [Fact]
    public void AccessRightsReplaceTheInitiatorRule()
    {
        var volume = _iscsi.CreateSimpleVirtualDisk(_nodeId, new HAVirtualDiskCreationParams { Name = "acl", SizeBytes = GiB }, null).Result;
        // The same params object is sent twice for one initiator, first AllowAll and then Deny.
        var rights = new ChangeAccessRightsParams { NodeId = _nodeId, VirtualDiskId = volume.Id, InitiatorId = "iqn.init:1", Action = AccessRightsAction.AllowAll };
        _iscsi.ChangeAccessRightsAsync(rights, null);
        rights.Action = AccessRightsAction.Deny;
        _iscsi.ChangeAccessRightsAsync(rights, null);

        // One rule remains: the Deny call replaced the AllowAll rule rather than adding a second.
        // It targets the disk's LUN.
        var rule = _storage.Execute(_nodeId, c => c.IscsiAclRules).Single();
        Assert.Equal(sylerix.swapi.AclAction.Deny, rule.action);
        Assert.Equal(volume.IscsiLun, rule.targets.Single());
    }

    [Fact]
    public void VtlTapesAreAddedWriteProtectedMovedAndDeleted()
    {
        var vtl = new MiverelVTLDevicesManagementService(_storage);
        vtl.CreateVTLDeviceAsync(new DtoCreateVTLDeviceParams { NodeId = _nodeId, VtlDeviceName = "lib1", LibraryType = DtoStorageVTLLibraryType.IBM_TS03584_LTO7 }, null).Wait();
        string vtlId = vtl.GetVTLDevicesAsync(_nodeId, null).Result.Single().Id;
        // Two LTO-7 tapes. Each is expected to be 6000000 << 20 bytes, that is 6,000,000 MiB.
        vtl.AddVtlTapeAsync(vtlId, _nodeId, new DtoAddVTLTapeParams { LTOGeneration = 7, NumberOfTapes = 2 }, null).Wait();
        var tapes = vtl.GetVTLDevicesAsync(_nodeId, null).Result.Single().TapesInfo;
        Assert.Equal(2, tapes.Count);
        Assert.Equal(6_000_000UL << 20, tapes[0].SizeInBytes);

        // The later steps act on the first tape only, picked by barcode.
        var barcodes = new List<string> { tapes[0].Barcode };
        vtl.WriteProtectOfTapesAsync(new DtoStorageWriteProtectTapeParams { NodeId = _nodeId, VtlId = vtlId, Barcodes = barcodes, Status = DtoStorageWriteProtectTapeEnum.On }, null).Wait();
        Assert.True(vtl.GetVTLDevicesAsync(_nodeId, null).Result.Single().TapesInfo.Single(t => t.Barcode == barcodes[0]).WriteProtected);

        // Moving the tape to offline places it on the offline shelves.
        vtl.MoveVTLTapesAsync(new DtoStorageMoveVTLTapeParams { NodeId = _nodeId, VtlId = vtlId, Barcodes = barcodes, Destination = DtoStorageVtlTapeShelfTypeEnum.offline }, null).Wait();
        var device = vtl.GetVTLDevicesAsync(_nodeId, null).Result.Single();
        Assert.Equal(barcodes[0], device.OfflineShelves.Single().Barcode);

        // Deleting the offline tape empties the offline shelves and leaves one of the two tapes.
        vtl.DeleteVtlTapesAsync(new DtoStorageDeleteVtlTapesParams { NodeId = _nodeId, VtlId = vtlId, Barcodes = barcodes }, null).Wait();
        device = vtl.GetVTLDevicesAsync(_nodeId, null).Result.Single();
        Assert.Empty(device.OfflineShelves);
        Assert.Single(device.TapesInfo);
        // Omitting NumberOfTapes makes the call throw synchronously. Assert.Throws with a
        // discarded task only catches an exception raised before a task is returned.
        Assert.Throws<ArgumentException>(() => { _ = vtl.AddVtlTapeAsync(vtlId, _nodeId, new DtoAddVTLTapeParams { LTOGeneration = 7 }, null); });
    }
}
