using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.VTL;
using LanroLia.Storage.Management.LocalizationResources;
using LanroLia.Storage.Management.MiveRel;
using LanroLia.Storage.Management.Storage;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using MiveRel.Service.Client.Common.Types;

namespace StorageEngine.Tests;

/// <summary>
/// The iSCSI, HA and VTL jobs on the local appliance as the entry builds it, over the swapi stand-in
/// (node at 127.0.0.1) and a licence service that does not answer.
/// </summary>
public class IscsiJobsTests : StorageEngineTestBase
{
    /// <summary>
    /// disk- plus the first eight hex digits of a new GUID, such as disk-3f2a9c01, so names differ
    /// between test instances.
    /// </summary>
    private readonly string _name = "disk-" + Guid.NewGuid().ToString("N")[..8];

    [Fact]
    public async Task SimpleVirtualDiskIsCreatedListedResizedAndDeleted()
    {
        var appliance = Storage.StorageManager.LocalStorageAppliance;
        // Created on NodeId and looked up by name, since the listing may also hold other volumes.
        var volume = await appliance.CreateSimpleVirtualDiskAsync(NodeId, new HAVirtualDiskCreationParams { Name = _name, SizeBytes = GiB }, null);
        Assert.Equal(GiB, (await appliance.GetVirtualVolumes(null)).Single(v => v.VolumeName == _name).Capacity);

        // Resize is by id; the listing then reports 2 GiB for this name.
        Assert.True(await appliance.ChangeDiskSizeAsync(new VirtualVolumeEditParams { DiskId = volume.Id, NewSizeBytes = 2 * GiB }, null));
        Assert.Equal(2 * GiB, (await appliance.GetVirtualVolumes(null)).Single(v => v.VolumeName == _name).Capacity);

        // Deleted by name; the listing then has no volume with it.
        Assert.True((await appliance.DeleteVirtualVolumeAsync(NodeId, new VirtualVolumeDeleteParams { VirtualVolumeName = _name }, null)).Successfully);
        Assert.DoesNotContain(await appliance.GetVirtualVolumes(null), v => v.VolumeName == _name);
    }

    [Fact]
    public async Task HaVirtualDiskStopsAtTheLicenceCheck()
    {
        var appliance = Storage.StorageManager.LocalStorageAppliance;
        // The appliance checks the licence for the HA flag before creating anything. The message
        // is ERR_MSG_LICENSE_HAVENOT_HA_FLAG formatted with the appliance host name, and no volume
        // of this name is left behind.
        var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => appliance.CreateHaVirtualDiskAsync(
            new HAVirtualDiskCreationParams { Name = _name, SizeBytes = GiB }, new List<MiverelStorageNodeParam>(), null));
        Assert.Equal(string.Format(Error.ERR_MSG_LICENSE_HAVENOT_HA_FLAG, appliance.HostName), ex.Message);
        Assert.DoesNotContain(await appliance.GetVirtualVolumes(null), v => v.VolumeName == _name);
    }

    [Fact]
    public async Task HaDeviceGetsItsSyncStrategyAndChannelsThroughTheService()
    {
        // An HA device with a partner on a second storage service node, made as the HA jobs make it past the licence check.
        var storage = (MiveRelStorage)Storage.LocalAppliance.Iscsi.MiverelStorage;
        // Cast so CreateHaVirtualDiskAsync and AddHaPartnerAsync are called on the ISCSIManagment
        // itself.
        var iscsi = (LanroLia.Storage.Management.Storage.ISCSI.ISCSIManagment)Storage.LocalAppliance.Iscsi;
        // Partner port is 30000 + process id % 10000, in 30000..39999; with process id 12345 it is
        // 32345. No password is given.
        string partnerId = storage.AddStorageNode(new DtoCreationStorageNode { Ip = "127.0.0.1", Port = 30000 + Environment.ProcessId % 10000, Login = "root" }, null, null).ResultValue.Uid;
        var volume = await iscsi.CreateHaVirtualDiskAsync(new HAVirtualDiskCreationParams { Name = _name, SizeBytes = GiB }, new List<MiverelStorageNodeParam>(), null);
        await iscsi.AddHaPartnerAsync(new DtoAddHaPartnerParams { NodeId = NodeId }, new[] { MiveRelStorage.ToNodeParam(storage.GetNode(partnerId)) }, volume, null);
        var service = Storage.StorageManager.VirtualVolumeManagementService;
        // Sends a sync strategy change for this disk on NodeId, naming the storage volume for the
        // journal by id; the type defaults to DiskFailure.
        Task<LanroLia.Common.DTO.DtoOperationResult> Journal(string volumeId, SynchronizationJournalType type = SynchronizationJournalType.DiskFailure) =>
            service.ChangeHaSyncStrategyAsync(new DtoStorageChangeSyncStrategyParams { NodeId = NodeId, DiskId = volume.Id, NewType = type, Nodes = new[] { new DtoNodeSyncJournal { NodeId = NodeId, SynchronizationJournalVolumeId = volumeId } } }, null);
        // Reads the journal folder straight from the swapi HaDevice.
        string JournalPath() => ((sylerix.swapi.HaDevice)storage.FindDevice(volume.Id).Device).pathDirSyncJournal;
        // A ZFS stripe on sdb with one 1 GiB volume named journal; as the only volume it gets id
        // 1.
        await Storage.VolumeManagementService.CreateStorageVolumeAsync(NodeId, new CreateStorageVolumesParams
            { Volumes = { new CreateStorageVolumesItem { PoolId = CreatePool(PoolType.ZFS_Stripe, "sdb").ResultValue.PoolId, VolumeName = "journal", VolumeSizeBytes = GiB } } }, null);

        // Id 7 names no volume, so the DiskFailure change fails with this message.
        Assert.Equal("Volume not found.", (await Journal("7")).Message);
        Assert.True((await Journal("1")).Successfully);
        Assert.True((await service.ChangeHaCommunicationChannelsAsync(new HaCommunicationChannelsConfig { VirtualDiskId = volume.Id, PartnersCommunicationChannels = new[]
        {
            new IscsiHaCommunicationChannelsConfig { NodeId = partnerId, HaCommunicationChannels = new[] { new HaCommunicationChannel { Ip = "10.0.5.2", Port = 3260, Type = HaChannelType.Heartbeat } } }
        } }, null)).Successfully);

        // With DiskFailure on volume 1, the journal folder is that volume's mount point.
        Assert.Equal((await Storage.VolumeManagementService.GetStorageVolumesAsync(NodeId, null)).Single().MountPoint, JournalPath());
        // Switching to Ram succeeds even with the unknown id 7, and clears the journal folder.
        Assert.True((await Journal("7", SynchronizationJournalType.Ram)).Successfully);
        Assert.True(string.IsNullOrEmpty(JournalPath()));
        // The heartbeat channel set through the service appears on the first node's partner entry
        // for this disk.
        var ip = storage.Execute(NodeId, c => c.GetHaPartners(_name)).Single().hbChannels.Single().ip;
        Assert.Equal("10.0.5.2", $"{ip.b1}.{ip.b2}.{ip.b3}.{ip.b4}");
        // Clean-up: the device on the first node goes through the appliance, and the partner's
        // copy is removed directly on the partner node.
        await Storage.LocalAppliance.DeleteVirtualVolumeAsync(NodeId, new VirtualVolumeDeleteParams { VirtualVolumeName = _name }, null);
        storage.Execute(partnerId, c => c.RemoveDevice(_name, true));
    }

    [Fact]
    public async Task VtlTapesAreAddedWriteProtectedMovedAndDeletedThroughTheAppliance()
    {
        var appliance = Storage.StorageManager.LocalStorageAppliance;
        await appliance.CreateVTLDeviceAsync(new DtoCreateVTLDeviceParams { NodeId = NodeId, VtlDeviceName = _name, LibraryType = DtoStorageVTLLibraryType.IBM_TS03584_LTO7 }, null);
        // Found again by name, since the listing may hold other libraries.
        string id = (await appliance.GetVTLDevices(null)).Single(d => d.Name == _name).Id;
        // Two LTO-7 tapes; the first tape's barcode drives the steps below.
        await appliance.AddVtlTapeAsync(id, new DtoAddVTLTapeParams { LTOGeneration = 7, NumberOfTapes = 2 }, null);
        var barcode = (await appliance.GetVTLDevices(null)).Single(d => d.Id == id).TapesInfo.First().Barcode;

        // Write protection is set through the VTL service, while the move goes through the
        // appliance.
        await Storage.VTLDevicesManagementService.WriteProtectOfTapesAsync(new DtoStorageWriteProtectTapeParams { NodeId = NodeId, VtlId = id, Barcodes = { barcode }, Status = DtoStorageWriteProtectTapeEnum.On }, null);
        await appliance.MoveVTLTapesAsync(new DtoStorageMoveVTLTapeParams { NodeId = NodeId, VtlId = id, Barcodes = { barcode }, Destination = DtoStorageVtlTapeShelfTypeEnum.offline }, null);
        var device = (await appliance.GetVTLDevices(null)).Single(d => d.Id == id);
        // The offline shelf entry keeps its write protection after the move.
        Assert.True(device.OfflineShelves.Single(t => t.Barcode == barcode).WriteProtected);

        await appliance.DeleteVtlTapesAsync(new DtoStorageDeleteVtlTapesParams { NodeId = NodeId, VtlId = id, Barcodes = { barcode } }, null);
        // Deleting one of the two tapes leaves a tape count of 1.
        Assert.Equal(1, (await appliance.GetVTLDevices(null)).Single(d => d.Id == id).Tapes);
        // With RemoveData set, the library is deleted and then gone from the listing.
        await appliance.DeleteVTLDeviceAsync(new DtoDeleteVTLDeviceParams { NodeId = NodeId, VtlId = id, RemoveData = true }, null);
        Assert.DoesNotContain(await appliance.GetVTLDevices(null), d => d.Id == id);
    }
}
