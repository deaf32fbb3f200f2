/*
 * Plain parameter and data classes passed between the storage layers. They cover pool creation and
 * deletion for hardware, MD, ZFS and OpenCAS pools, volume requests, a DHCP/DNS static mapping,
 * and small NFS and S3 settings holders. Apart from ErrString and the computed FQDN they hold no
 * logic. List properties with an initializer start empty; all other reference properties start
 * null.
 */
using System.Collections.Generic;
using LanroLia.DTO;
using LanroLia.Storage.Management.DTO.ApplianceConfiguration;
using LanroLia.Storage.Management.HostComponent.Types;
using LanroLia.Storage.Management.Types;

namespace LanroLia.Storage.Management.DTO
{
    public class DtoCreationPool
    {
        public int Level { get; set; }
        public string Name { get; set; }
    }
    /// <summary>
    /// MD pool request. Level is an int here, while the ZFS, OpenCAS and MD deletion requests carry
    /// Level as a string.
    /// </summary>
    public class DtoCreationMDPool
    {
        public int Level { get; set; }
        public List<string> Disks { get; set; }
        public string Name { get; set; }
        public string MountPoint { get; set; }

        /// <summary>
        /// Builds one line ending in a newline from the request fields. A null Name or MountPoint
        /// prints as empty brackets, and Level prints as its number.
        /// </summary>
        public string ErrString()
        {
            return $"Name [{Name}], MountPoint [{MountPoint}] Level [{Level}], Disks [{Disks}]\n";
        }
    }

    /// <summary>
    /// Pool creation request for one node. DisksId and HotSpareDisks start as empty lists, so a
    /// caller can add to them without a null check. ClusterSizeBytes and ClearMethod are nullable,
    /// so null can mean "not given", apart from 0. ClearMethod is of type ClearMethod, not the
    /// PoolClearMethod used by the volume requests.
    /// </summary>
    public class CreationPoolParams
    {
        public DtoDataPool DataPool { get; set; }
        public string NodeId { get; set; }
        public PoolType PoolType { get; set; }
        /// <summary>
        /// An int, so it is 0 when not set.
        /// </summary>
        public int NumberOfGroups { get; set; }
        public List<string> DisksId { get; set; } = new List<string>();
        public List<string> HotSpareDisks { get; set; } = new List<string>();
        public int StripSizeKb { get; set; }
        public long? ClusterSizeBytes { get; set; }
        public ClearMethod? ClearMethod { get; set; }
    }

    public class DeletePoolParams
    {
        public string NodeId { get; set; }
        public string PoolId { get; set; }
    }

    /// <summary>
    /// Volume request against a pool chosen by an int PoolId. Size is kept as text. PoolClearMethod
    /// defaults to None (0), and both flags default to false.
    /// </summary>
    public class CreateStorageVolumeParams
    {
        public int VolId { get; set; }
        public string VolName { get; set; }
        public string Size { get; set; }
        public VolumeType VolumeType { get; set; }
        public int PoolId { get; set; }
        public string Password { get; set; }
        public bool EnableThinProvisioning { get; set; }
        public bool EnableGrowFS { get; set; }
        public PoolClearMethod PoolClearMethod { get; set; }
    }

    /// <summary>
    /// Carries one NodeId and VolumeId pair and also a Volumes list. The list starts empty, so it
    /// is non-null unless set to null, and VolumeId is 0 when not set.
    /// </summary>
    public class DeleteStorageVolumeParams
    {
        public string NodeId { get; set; }
        public int VolumeId { get; set; }
        /// <summary>
        /// The volumes of a request for several (each with its node and volume id).
        /// </summary>
        public List<VolumeInfo> Volumes { get; set; } = new List<VolumeInfo>();
    }

    /// <summary>
    /// Static DHCP/DNS mapping keyed by an int through DtoBase&lt;int&gt;.
    /// </summary>
    public class DtoLanroLiaDhcpDnsStaticMapping : DtoBase<int>
    {
        public string Domain { get; set; }
        public string DomainSearchList { set; get; }

        /// <summary>
        /// Joined with Domain into FQDN each time FQDN is read, and the result is not stored. For
        /// example, Hostname node1 and Domain lab give node1.lab; a null Domain gives node1
        /// followed by a dot.
        /// </summary>
        public string Hostname { get; set; }
        /// <summary>
        /// Fully qualified domain name
        /// </summary>
        public string FQDN { get { return $"{Hostname}.{Domain}"; } }
        public string IPAddress { get; set; }
        public string MACAddress { get; set; }
    }

    #region Hardware Pool Types

    /// <summary>
    /// One disk behind a hardware storage device. MdRaidMemberIndex is 0 when not set.
    /// </summary>
    public class LanroLiaHardwarePhysicalDevice
    {
        public string Device { get; set; }
        public string Enclosure { get; set; }
        public string SerialNumber { get; set; }
        public int MdRaidMemberIndex { get; set; }
    }

    /// <summary>
    /// One hardware storage device: its RAID library and level, allocated size in bytes, virtual
    /// disk and member disks. PhysicalDevices starts null.
    /// </summary>
    public class LanroLiaHardwareStorageDevice
    {
        public string RaidLib { get; set; }
        public string RaidLevel { get; set; }
        /// <summary>
        /// Hardware storage name
        /// </summary>
        public string Name { get; set; }
        public long AllocatedBytes { get; set; }
        public List<LanroLiaHardwarePhysicalDevice> PhysicalDevices { get; set; }
        public string VirtualDisk { get; set; }
    }

    #endregion

    public class CreateHardwarePoolParams
    {
        public string VirtualDevice { get; set; }
        public string MountPoint { get; set; }
    }

    #region MD Pool Types

    /// <summary>
    /// Holds no fields of its own; all request data sits in the wrapped DtoCreationMDPool, which
    /// starts null.
    /// </summary>
    public class CreateMDPoolParams
    {
        public DtoCreationMDPool CreationMDPool { get; set; }
    }

    /// <summary>
    /// Level is text here, while DtoCreationMDPool.Level is an int.
    /// </summary>
    public class DeleteMDPoolParams
    {
        public string MdPoolFullName { get; set; }
        public string Level { get; set; }
        public List<string> PhysicalDevices { get; set; }
        public List<string> StorageDevices { get; set; }
    }
    #endregion

    #region ZFS Pool Types
    /// <summary>
    /// Has both a structured ZfsParams and a free-form Options string. PartitionsCreation defaults
    /// to false.
    /// </summary>
    public class CreateZFSPoolParams
    {
        public string Level { get; set; }
        public List<string> Disks { get; set; }
        public string Name { get; set; }
        public string MountPoint { get; set; }
        public DtoZFSParams ZfsParams { get; set; }
        public string Options { get; set; }
        public bool PartitionsCreation { get; set; }
    }
    /// <summary>
    /// Same shape as the device and mountPoint arguments of IHostComponent.ExtendHardwarePoolAsync.
    /// </summary>
    public class ExtendHardwarePoolParams
    {
        public string Device { get; set; }
        public string MountPoint { get; set; }
    }

    public class DeleteZFSPoolParams
    {
        public string ZfsPoolFullName { get; set; }
        public string Level { get; set; }
        public List<string> PhysicalDevices { get; set; }

    }

    #endregion

    #region OpenCAS Types

    /// <summary>
    /// Names a single CacheDevice next to the Disks list; Disks starts null.
    /// </summary>
    public class CreateOpenCASPoolParams
    {
        public string Level { get; set; }
        public string CacheDevice { get; set; }
        public string MountPoint { get; set; }
        public DtoOpenCASParams OpenCasParams { get; set; }
        public List<string> Disks { get; set; }
    }

    /// <summary>
    /// Like the MD and ZFS deletion requests, but it also carries the OpenCasCacheDevice.
    /// </summary>
    public class DeleteOpenCASPoolParams
    {
        public string poolName { get; set; }
        public string Level { get; set; }
        public List<string> PhysicalDevices { get; set; }
        public string OpenCasCacheDevice { get; set; }
    }

    #endregion

    #region Volume parameters

    /// <summary>
    /// Host-level volume request used by IHostComponent.CreateStorageVolumeAsync and
    /// CreateZVolVolumeAsync. It adds Device, Group, FsType, Owner, UUID and a Permission list to
    /// the fields of CreateStorageVolumeParams. Permission starts null.
    /// </summary>
    public class CreateVolumeParams
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string FsType { get; set; }
        public string Size { get; set; }
        public VolumeType VolumeType { get; set; }
        public string Device { get; set; }
        public string Group { get; set; }
        public string Password { get; set; }
        public bool EnableThinProvisioning { get; set; }
        public bool EnableGrowFS { get; set; }
        public List<string> Permission { get; set; }
        public string UUID { get; set; }
        public string Owner { get; set; }
        public PoolClearMethod PoolClearMethod { get; set; }
    }

    #endregion

    #region NFS Types

    public class DtoStorageNFSStatus
    {
        public bool WasEnabled { get; set; }
    }

    #endregion

    /// <summary>
    /// Users is held as one string, not as a list.
    /// </summary>
    public class DtoStorageS3Settings
    {
        public bool Enabled { get; set; }
        public string Users { get; set; }
        public string PkiUrl { get; set; }
    }
}
