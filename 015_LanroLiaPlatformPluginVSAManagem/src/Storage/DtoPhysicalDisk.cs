using LanroLia.DTO;
using LanroLia.Utils;
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// Describes one disk as reported by a node; the same type carries both physical and virtual
    /// disks, told apart by Origin.
    /// </summary>
    public class DtoPhysicalDisk : DtoBase
    {
        public string Id { get; set; }

        /// <summary>
        /// Origin of the object. Indicates if the object is a physical or a virtual disk
        /// </summary>
        public string Origin { get; set; }

        /// <summary>
        /// GUID of the disk (only physical)
        /// </summary>
        public string Name { get; set; }

        public string FileSystemType { get; set; }

        /// <summary>
        /// Disk size in bytes
        /// </summary>
        public long SizeBytes { get; set; }

        /// <summary>
        /// Mount point and file system type are set only when the disk carries a file system.
        /// </summary>
        public string MountPoint { get; set; }

        public string Label { get; set; }

        /// <summary>
        /// Disk self-announced model
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Self-announced serial number
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// HDD or SSD
        /// </summary>
        public MediaType MediaType { get; set; }

        /// <summary>
        /// Path in device file system
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Disk type
        /// </summary>
        public string Type { get; set; }

        public PhysicalDiskState State { get; set; }

        /// <summary>
        /// com.miverel.deviceMapThread
        /// Name of device controller wich controls the disk
        /// </summary>
        public string ControllerName { get; set; }

        /// <summary>
        /// Interconnect protocol (SATA, SAS, NVMe, etc.)
        /// </summary>
        public string BusProtocol { get; set; }

        /// <summary>
        /// Physical slot the disk was inserted into
        /// </summary>
        public string SlotNumber { get; set; }

        /// <summary>
        /// True if this disk is in the Pool
        /// </summary>
        public bool Used { get; set; }

        /// <summary>
        /// True if device is a hardware RAID
        /// </summary>
        public bool HardwareRaid { get; set; }

        /// <summary>
        /// A hot spare stays unused until the pool needs a replacement disk.
        /// </summary>
        public bool HotSpare { get; set; }

        /// <summary>
        /// Name of a pool this disk is in
        /// </summary>
        public string PoolName { get; set; }

        /// <summary>
        /// Identifier of the pool this disk belonged to before, so a disk that left a pool can
        /// still be traced to it.
        /// </summary>
        public string WasInPoolId { get; set; }

        public string NodeName { get; set; }

        /// <summary>
        /// A disk name is unique only within its node, so NodeId is needed to address the disk.
        /// </summary>
        public string NodeId { get; set; }

        /// <summary>
        /// Nullable because not every source reports a block size; null means unknown, not zero.
        /// </summary>
        public long? BlockSize { get; set; }
    }
}
