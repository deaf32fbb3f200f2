using System.Runtime.Serialization;

namespace LanroLia.Storage.Management.Storage.Services.NodesValidation
{
    /// <summary>
    /// Outcome of validating a node. The EnumMember values are the wire names used when serialized,
    /// so renaming a member is harmless but changing a Value string breaks clients that match on
    /// it. Only Valid has an explicit number; the rest count up from it in declaration order, so
    /// inserting a member mid-list shifts every later numeric value. Add new states at the end. The
    /// pool and disk filter variants narrow NoCompatibleVolumesWasFound to the filter that rejected
    /// every volume.
    /// </summary>
    public enum ValidateNodeState
    {
        /// <summary>
        /// Node is valid
        /// </summary>
        [EnumMember(Value = "VALID")]
        Valid = 0,

        /// <summary>
        /// Node was not found
        /// </summary>
        [EnumMember(Value = "NODE_NOT_FOUND")]
        NodeNotFound,

        /// <summary>
        /// Node have not HA feature flag in license
        /// </summary>
        [EnumMember(Value = "NODE_HAVE_NOT_HA_FLAG")]
        NodeHaveNotHAFlag,

        /// <summary>
        /// Node have no any compatible volumes.
        /// </summary>
        [EnumMember(Value = "NO_COMPATIBLE_VOLUMES_WAS_FOUND")]
        NoCompatibleVolumesWasFound,

        /// <summary>
        /// Node have invalid license
        /// </summary>
        [EnumMember(Value = "INVALID_LICENSE")]
        InvalidLicense,

        /// <summary>
        /// Expired license
        /// </summary>
        [EnumMember(Value = "LICENSE_EXPIRED")]
        LicenseExpired,

        /// <summary>
        /// Node has no installed license
        /// </summary>
        [EnumMember(Value = "NODE_HAVE_NOT_LICENSE")]
        NodeHaveNotLicense,

        /// <summary>
        /// Compatibility error.
        /// </summary>
        [EnumMember(Value = "INCOMPATIBLE_HARDWARE")]
        IncompatibleHardware,

        /// <summary>
        /// License pool capacity exceeded
        /// </summary>
        [EnumMember(Value = "LICENSE_CAPACITY_EXCEEDED")]
        LicenseStorageCapacityExceeded,

        /// <summary>
        /// Node have no any compatible volumes (filter by pool type)
        /// </summary>
        [EnumMember(Value = "NO_COMPATIBLE_VOLUMES_WAS_FOUND_POOL_TYPE")]
        NoCompatibleVolumesWasFoundPoolType,

        /// <summary>
        /// Node have no any compatible volumes (filter by pool size)
        /// </summary>
        [EnumMember(Value = "NO_COMPATIBLE_VOLUMES_WAS_FOUND_POOL_SIZE")]
        NoCompatibleVolumesWasFoundPoolSize,

        /// <summary>
        /// Node have no any compatible volumes (filter by pool disks count)
        /// </summary>
        [EnumMember(Value = "NO_COMPATIBLE_VOLUMES_WAS_FOUND_POOL_DISKS")]
        NoCompatibleVolumesWasFoundPoolDisks,

        /// <summary>
        /// Node have no any compatible volumes (filter by pool groups count)
        /// </summary>
        [EnumMember(Value = "NO_COMPATIBLE_VOLUMES_WAS_FOUND_POOL_GROUPS")]
        NoCompatibleVolumesWasFoundPoolGroups,

        /// <summary>
        /// Node have no any compatible volumes (filter by disk size)
        /// </summary>
        [EnumMember(Value = "NO_COMPATIBLE_VOLUMES_WAS_FOUND_DISK_SIZE")]
        NoCompatibleVolumesWasFoundDiskSize,

        /// <summary>
        /// Node have no any compatible volumes (filter by disk media type)
        /// </summary>
        [EnumMember(Value = "NO_COMPATIBLE_VOLUMES_WAS_FOUND_DISK_MEDIA_TYPE")]
        NoCompatibleVolumesWasFoundDiskMediaType,

        /// <summary>
        /// Node have no any compatible volumes (filter by volume free space)
        /// </summary>
        [EnumMember(Value = "NO_COMPATIBLE_VOLUMES_WAS_FOUND_VOLUME_FREE_SPACE")]
        NoCompatibleVolumesWasFoundVolumeFreeSpace,
    }
}
