/*
 * Synchronous counterpart of IHostComponent with a narrower set of calls, with no SSH, volume,
 * name-generation or hot-spare removal methods. Disk, NVMe, hardware storage disk and SCSI queries
 * return parsed types, while the MD and ZFS pool queries still return strings. Change operations
 * return void, so they yield no output text.
 */
using System.Collections.Generic;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.HostComponent.Types;
using CreateZFSPoolParams = LanroLia.Storage.Management.DTO.CreateZFSPoolParams;
using DeleteMDPoolParams = LanroLia.Storage.Management.DTO.DeleteMDPoolParams;
using DeleteZFSPoolParams = LanroLia.Storage.Management.DTO.DeleteZFSPoolParams;

namespace LanroLia.Storage.Management.HostComponent;

public interface IHostComponentAdapter
{
    BlockDevices GetPhysicalDisk();
    NVMeDevices GetNVMeDisk();
    /// <summary>
    /// Returns one NvmeDiskState per entry, instead of the state text returned by
    /// IHostComponent.GetNVMeStateAsync.
    /// </summary>
    List<NvmeDiskState> GetNVMeState();
    string GetMDPool();
    string GetMDPoolStatistics();
    string GetMdadmDetail(string device);
    /// <summary>
    /// Fully qualified so that these list element types come from the Types.Host namespace.
    /// </summary>
    List<LanroLia.Storage.Management.Types.Host.HardwareStorageDisk> GetHardwareStorageDisk();
    List<LanroLia.Storage.Management.Types.Host.SCSIDevice> GetSCSIDevices();
    string GetZFSpools();
    string GetZpoolStatus();
    void CreateHardwarePool(DtoCreationPool creationHardwarePool);
    void ExtendHardwarePool(string device, string mountPoint);
    void CreateMDPool(DtoCreationMDPool creationPool);
    void CreateZFSPool(CreateZFSPoolParams createZFSPoolParams);
    void DeleteHardwarePool(DeleteHardwarePoolParams deleteHardwarePoolParams);
    void DeleteMDPool(DeleteMDPoolParams deleteMDPoolParams);
    void DeleteMD0Pool(DeleteMDPoolParams deleteMDPoolParams);
    void DeleteZFSPool(DeleteZFSPoolParams deleteZFSPoolParams);
    /// <summary>
    /// Takes no bigDevice flag, unlike IHostComponent.ClearDeviceAsync.
    /// </summary>
    void ClearDevice(string deviceName);
    void AddSpareDiskToZfsPool(AddSpareDiskToZfsParams addSpareDiskToZfsParams);
    void AddDisksToZFSPool(string poolName, string poolType, List<string> disks);
    void AddSpareDiskToMdPool(AddSpareDiskToMdParams addSpareDiskToMdParams);
    void GrowMdPool(string poolName, int deviceCount);
    void GrowMdPoolWithDisks(string poolName, string raidLevel, int deviceCount, string disks);
    void CreatePartition(string deviceName);
    void CreateSubPool(string poolFullName, string level, int raidDeviceCount, string disks);
    void AddSubPool(string poolFullName, string level, int raidDeviceCount, string subPoolFullName);
    /// <summary>
    /// Takes a mount point, unlike UmountAndRemoveAllByTargetAsync, which takes a mount target.
    /// </summary>
    void Umount(string mountPoint);
    void StopPool(string poolFullName);
    void ZeroSuperblock(string device, bool logError = true);
    /// <summary>
    /// Takes no device argument.
    /// </summary>
    void Partprobe();
    /// <summary>
    /// logError defaults to true here and in SetVolSize and ZeroSuperblock.
    /// </summary>
    void WipeFS(string partition, bool logError = true);
    void SetVolSize(long megaBytes, string volume, bool logError = true);
    void GrowFS(string device);
    void RescanPhysicalDisks();
    void ManageMdadmDisk(string poolName, string operation, string device);
    void ReplaceZfsDisk(string poolName, string diskId, string diskByPartitionUuid);
    void DetachZfsDisk(string poolName, string diskPartitionUuid);
}
