using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.DTO.VTL;
using LanroLia.Storage.Management.LocalizationResources;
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
    private readonly string _name = "disk-" + Guid.NewGuid().ToString("N")[..8];

    [Fact]
    public async Task SimpleVirtualDiskIsCreatedListedResizedAndDeleted()
    {
        var appliance = Storage.StorageManager.LocalStorageAppliance;
        var volume = await appliance.CreateSimpleVirtualDiskAsync(NodeId, new HAVirtualDiskCreationParams { Name = _name, SizeBytes = GiB }, null);
        Assert.Equal(GiB, (await appliance.GetVirtualVolumes(null)).Single(v => v.VolumeName == _name).Capacity);

        Assert.True(await appliance.ChangeDiskSizeAsync(new VirtualVolumeEditParams { DiskId = volume.Id, NewSizeBytes = 2 * GiB }, null));
        Assert.Equal(2 * GiB, (await appliance.GetVirtualVolumes(null)).Single(v => v.VolumeName == _name).Capacity);

        Assert.True((await appliance.DeleteVirtualVolumeAsync(NodeId, new VirtualVolumeDeleteParams { VirtualVolumeName = _name }, null)).Successfully);
        Assert.DoesNotContain(await appliance.GetVirtualVolumes(null), v => v.VolumeName == _name);
    }

    [Fact]
    public async Task HaVirtualDiskStopsAtTheLicenceCheck()
    {
        var appliance = Storage.StorageManager.LocalStorageAppliance;
        var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => appliance.CreateHaVirtualDiskAsync(
            new HAVirtualDiskCreationParams { Name = _name, SizeBytes = GiB }, new List<MiverelStorageNodeParam>(), null));
        Assert.Equal(string.Format(Error.ERR_MSG_LICENSE_HAVENOT_HA_FLAG, appliance.HostName), ex.Message);
        Assert.DoesNotContain(await appliance.GetVirtualVolumes(null), v => v.VolumeName == _name);
    }

    [Fact]
    public async Task VtlDeviceStopsAtTheLicenceCheck()
    {
        var ex = await Assert.ThrowsAsync<InvalidOperationException>(() => Storage.StorageManager.LocalStorageAppliance.CreateVTLDeviceAsync(
            new DtoCreateVTLDeviceParams { NodeId = NodeId, VtlDeviceName = _name, LibraryType = DtoStorageVTLLibraryType.IBM_TS03584_LTO7 }, null));
        Assert.Equal(Error.ERR_MSG_LICENSE_IS_NOT_INSTALLED, ex.Message);
        ex = await Assert.ThrowsAsync<InvalidOperationException>(() => Storage.VTLDevicesManagementService.GetVTLDevicesAsync(NodeId, null));
        Assert.Equal(Error.ERR_MSG_LICENSE_IS_NOT_INSTALLED, ex.Message);
    }
}
