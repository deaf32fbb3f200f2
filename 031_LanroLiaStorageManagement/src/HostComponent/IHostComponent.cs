/*
 * Asynchronous contract for storage work on the host. Query methods return strings, not parsed
 * objects. In IHostComponentAdapter, the matching disk, NVMe and device queries return
 * BlockDevices, NVMeDevices and typed lists instead. Change methods for pools, disks, partitions,
 * file systems and volumes also return a string, where the adapter returns nothing.
 */
using LanroLia.Common.DTO;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.HostComponent.Types;
using LanroLia.Storage.Management.Types.Host;
using System.Collections.Generic;
using System.Threading.Tasks;
using static System.Net.Mime.MediaTypeNames;
using CreateVolumeParams = LanroLia.Storage.Management.DTO.CreateVolumeParams;
using CreateZFSPoolParams = LanroLia.Storage.Management.DTO.CreateZFSPoolParams;
using DeleteMDPoolParams = LanroLia.Storage.Management.DTO.DeleteMDPoolParams;
using DeleteZFSPoolParams = LanroLia.Storage.Management.DTO.DeleteZFSPoolParams;

namespace LanroLia.Storage.Management.HostComponent;

/// <summary>
/// The using aliases at the top bind CreateVolumeParams, CreateZFSPoolParams, DeleteMDPoolParams
/// and DeleteZFSPoolParams to the classes in the DTO namespace. The signatures below therefore use
/// those classes and not any same-named type from the other imported namespaces.
/// </summary>
public interface IHostComponent
{
    /// <summary>
    /// Read-only here; IHostStorage exposes a property of the same name.
    /// </summary>
    bool NeedReboot { get; }
    /// <summary>
    /// Gets the hardware information
    /// </summary>
    /// <returns></returns>
    Task<HardwareInfo> GetHardwareInfo();
    /// <summary>
    /// Generates an SSH Public Key
    /// </summary>
    /// <param name="username"></param>
    /// <returns>An SSH Public Key</returns>
    Task<string> GenerateSSHPublicKeyAsync(string username);
    /// <summary>
    /// Gets an SSH Public Key that is already generated
    /// </summary>
    /// <param name="username"></param>
    /// <returns></returns>
    Task<string> GetSSHPublicKeyAsync(string username);
    /// <summary>
    /// Saving and deleting both take the user name together with the key text.
    /// </summary>
    Task SaveSSHPublicKeyAsync(string username, string sshPublicKey);
    Task DeleteSSHPublicKeyAsync(string username, string sshPublicKey);
    Task<string[]> GetLoggedUsersInDirectoryAsync(string directoryPath);
    /// <summary>
    /// Returns text; the adapter's GetPhysicalDisk returns parsed BlockDevices instead.
    /// </summary>
    Task<string> GetPhysicalDiskAsync();
    Task<string> GetNVMeDiskAsync();
    Task<string> GetNVMeStateAsync();
    /// <summary>
    /// Pool listing and pool statistics come from two separate calls.
    /// IHostStoragePoolConverter.BuildMDPoolsAsync likewise takes two strings, input and
    /// statsresult.
    /// </summary>
    Task<string> GetMDPoolAsync();
    Task<string> GetMDPoolStatisticsAsync();
    Task<string> GetHardwareStorageDiskAsync();
    Task<string> GetSCSIDevicesAsync();
    /// <summary>
    /// ZFS pool listing and zpool status are separate texts. BuildZFSPoolsAsync likewise takes
    /// input and statusinput.
    /// </summary>
    Task<string> GetZFSpoolsAsync();
    Task<string> GetZpoolStatusAsync();
    Task<string> FindZVolAsync();
    Task<string> GetLvsAsync();
    Task<string> GetPvsAsync();
    Task<string> ActivateLogicalVolumeAsync(string logicalVolume);
    Task<string> GetVolumesOwnerAsync();
    Task<string> GetPerccliInfoAsync();
    Task<string> GetVolumeSubfoldersAsync(string path);
    Task<string> GetOpenCASCacheDevicesAsync();
    Task<string> GetVsanFileLimits();
    /// <summary>
    /// Takes a DtoCreationPool, which holds only a name and a numeric level, while
    /// CreateMDPoolAsync takes a DtoCreationMDPool with disks and a mount point.
    /// </summary>
    Task<string> CreateHardwarePoolAsync(DtoCreationPool creationHardwarePool);
    Task<string> ExtendHardwarePoolAsync(string device, string mountPoint);
    Task<string> CreateMDPoolAsync(DtoCreationMDPool creationPool);
    /// <summary>
    /// Takes a group count, like CreationPoolParams.NumberOfGroups.
    /// </summary>
    Task<string> EditMD10PoolAsync(string device, int numberOfGroups);
    Task<string> CreateZFSPoolAsync(CreateZFSPoolParams createZFSPoolParams);
    Task<string> DeleteHardwarePoolAsync(DeleteHardwarePoolParams deleteHardwarePoolParams);
    Task<string> DeleteMDPoolAsync(DeleteMDPoolParams deleteMDPoolParams);
    /// <summary>
    /// Takes the same DeleteMDPoolParams as DeleteMDPoolAsync, so the caller chooses between the
    /// two calls.
    /// </summary>
    Task<string> DeleteMD0PoolAsync(DeleteMDPoolParams deleteMDPoolParams);
    Task<string> DeleteZFSPoolAsync(DeleteZFSPoolParams deleteZFSPoolParams);
    /// <summary>
    /// Reuses DeleteZFSPoolParams to describe the zvol to delete.
    /// </summary>
    Task<string> DeleteZVolAsync(DeleteZFSPoolParams deleteZFSPoolParams);
    /// <summary>
    /// bigDevice defaults to false; the adapter's ClearDevice has no such flag.
    /// </summary>
    Task<string> ClearDeviceAsync(string deviceName, bool bigDevice = false);
    Task<string> AddSpareDiskToZfsPoolAsync(AddSpareDiskToZfsParams addSpareDiskToZfsParams);
    /// <summary>
    /// The pool type is passed as text together with a list of disks.
    /// </summary>
    Task<string> AddDisksToZFSPoolAsync(string poolName,string poolType, List<string> disks);
    Task<string> AddSpareDiskToMdPoolAsync(AddSpareDiskToMdParams addSpareDiskToMdParams);
    Task<string> GrowMdPoolAsync(string poolName, int deviceCount);
    /// <summary>
    /// Here disks is a single string, while AddDisksToZFSPoolAsync takes a list.
    /// </summary>
    Task<string> GrowMdPoolWithDisksAsync(string poolName, string raidLevel, int deviceCount, string disks);
    Task<string> CreatePartitionAsync(string deviceName);
    /// <summary>
    /// Both sub-pool calls take a level and a RAID device count. CreateSubPoolAsync takes disks as
    /// one string, while AddSubPoolAsync takes an existing sub-pool name.
    /// </summary>
    Task<string> CreateSubPoolAsync(string poolFullName, string level, int raidDeviceCount, string disks);
    Task<string> AddSubPoolAsync(string poolFullName, string level, int raidDeviceCount, string subPoolFullName);
    /// <summary>
    /// Takes a mount target; the adapter instead offers Umount with a mount point.
    /// </summary>
    Task<string> UmountAndRemoveAllByTargetAsync(string mountTarget);
    Task<string> StopPoolAsync(string poolFullName);
    /// <summary>
    /// logError defaults to true here, in WipeFSAsync and in SetVolSizeAsync, so a caller has to
    /// pass false to change it.
    /// </summary>
    Task<string> ZeroSuperblockAsync(string device, bool logError = true);
    /// <summary>
    /// Takes a device, while the adapter's Partprobe takes no argument.
    /// </summary>
    Task<string> PartprobeAsync(string device);
    Task<string> WipeFSAsync(string partition, bool logError = true);
    /// <summary>
    /// The new size is given in megabytes as a long.
    /// </summary>
    Task<string> SetVolSizeAsync(long megaBytes, string volume, bool logError = true);
    Task<string> GrowFSAsync(string device);
    Task<string> PvResizeAsync(string device);
    Task<string> RescanPhysicalDisksAsync();
    Task<string> GetMdadmDetailAsync(string device);
    /// <summary>
    /// The mdadm operation is passed as free text together with the pool and device.
    /// </summary>
    Task<string> ManageMdadmDiskAsync(string poolName, string operation, string device);
    /// <summary>
    /// Identifies the disk both by its id and by its partition UUID path.
    /// </summary>
    Task<string> ReplaceZfsDiskAsync(string poolName, string diskId, string diskByPartitionUuid);
    Task<string> DetachZfsDiskAsync(string poolName, string diskPartitionUuid);
    Task<string> RemoveZfsHotspareDiskAsync(string poolName, string diskPartitionUuid);
    /// <summary>
    /// Both volume creation calls take the host-level CreateVolumeParams.
    /// </summary>
    Task<string> CreateStorageVolumeAsync(CreateVolumeParams createVolumeParams);
    Task<string> CreateZVolVolumeAsync(CreateVolumeParams createVolumeParams);
    /// <summary>
    /// The new size is text, as in CreateStorageVolumeParams.Size.
    /// </summary>
    Task<string> EditStorageVolumeAsync(string volume, string size, bool enableGrowFS);
    /// <summary>
    /// mountSearch is optional.
    /// </summary>
    Task<string> DeleteStorageVolumeAsync(string volume, string group, string device, string mountSearch="");
    /// <summary>
    /// Takes the pool type as text and returns the generated name as text.
    /// </summary>
    Task<string> GeneratePoolNameAsync(string poolType);
    /// <summary>
    /// Builds from a base path and a prefix.
    /// </summary>
    Task<string> GenerateMountPointNameAsync(string mountPointBasePath, string mountPointPrefix);
    Task<string> UpdateInitramfsAsync();
    Task<string> CreateFolderAsync(string path);
}
