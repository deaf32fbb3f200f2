using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Data transfer object for physical disk
    /// </summary>
    public class StoragePhysicalDisk
    {
        /// <summary>
        /// Disk ID
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Disk name
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Total size in bytes
        /// </summary>
        public long SizeBytes { get; set; }

        /// <summary>
        /// Size in bytes still available on filesystem
        /// </summary>
        public long FreeBytes { get; set; }

        /// <summary>
        /// Filesystem type
        /// </summary>
        public string FileSystemType { get; set; } = string.Empty;

        /// <summary>
        /// Mount point
        /// </summary>
        public string MountPoint { get; set; }

        /// <summary>
        /// Label
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// UUID
        /// </summary>
        public string Uuid { get; set; }

        /// <summary>
        /// Model
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Serial
        /// </summary>
        public string Serial { get; set; }

        /// <summary>
        /// Media type
        /// </summary>
        public MediaType MediaType { get; set; }

        /// <summary>
        /// Path on node (like /dev/sda)
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Item type
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Disk state
        /// </summary>
        public PhysicalDiskState State { get; set; }

        /// <summary>
        /// Disk origin name
        /// </summary>
        public string Origin { get; set; }

        /// <summary>
        /// RAID controller id, if disk added to RAID already
        /// </summary>
        public string ControllerId { get; set; }

        /// <summary>
        /// RAID controller name
        /// </summary>
        public string ControllerName { get; set; }

        /// <summary>
        /// Mass stege bus protocol
        /// </summary>
        public string BusProtocol { get; set; }

        /// <summary>
        /// Slot number
        /// </summary>
        public string SlotNumber { get; set; }

        /// <summary>
        /// A flag if disk is already used by local storage
        /// </summary>
        public bool Used { get; set; }

        /// <summary>
        /// True if belongs to Raid controller
        /// </summary>
        public bool HardwareRaid { get; set; }

        /// <summary>
        /// True if description of spare disk
        /// </summary>
        public bool HotSpare { get; set; }

        /// <summary>
        /// Pool name that includes disk. Only for found unknown pool (by MD command)
        /// </summary>
        public string PoolName { get; set; }

        /// <summary>
        /// True if disk is a system disk
        /// </summary>
        public bool IsSystem { get; set; }

        /// <summary>
        /// Children
        /// </summary>
        public List<BlockDevice> Children { get; set; }

        /// <summary>
        /// Partition UUID
        /// </summary>
        public string PartitionUuid { get; set; }

        /// <summary>
        /// WasInPoolId, NodeName and NodeId have no default and may be null, unlike Id and Name.
        /// </summary>
        public string WasInPoolId { get; set; }

        public string NodeName { get; set; }

        public string NodeId { get; set; }

        /// <summary>
        /// BlockSize is nullable, so null means unknown, which is distinct from 0.
        /// </summary>
        public long? BlockSize { get; set; }
    }

    /// <summary>
    /// Data transfer object for block pools. 
    /// </summary>
    [System.Serializable]
    public class BlockDevices
    {
        /// <summary>
        /// The JSON key "blockdevices" differs from the property name Devices. Renaming the key
        /// would break deserialization of payloads that use it.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("blockdevices")]
        public List<BlockDevice> Devices { get; set; } = new List<BlockDevice>();
    }
}
