using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

/// <summary>
/// The state of the validation of the storage node.
/// </summary>
public enum DtoValidateNodeState
{
    /// <summary>
    /// Valid node.
    /// </summary>
    [EnumMember(Value =  "VALID")] 
    Valid = 0,

    /// <summary>
    /// The node was not found in the list of added nodes.
    /// </summary>
    [EnumMember(Value =  "NODE_NOT_FOUND")] 
    NodeNotFound,
    
    /// <summary>
    /// The node does not have HA flag.
    /// </summary>
    [EnumMember(Value =  "NODE_HAVE_NOT_HA_FLAG")] 
    NodeHaveNotHAFlag,
    
    /// <summary>
    /// All compatibility checks with target nodes are not satisfied. Validation conditions: pool type, size, pool disks, pool groups, disk size, disk media type, volume free space.
    /// </summary>
    [EnumMember(Value =  "NO_COMPATIBLE_VOLUMES_WAS_FOUND")]
    NoCompatibleVolumesWasFound,
    
    /// <summary>
    /// The license is invalid.
    /// </summary>
    [EnumMember(Value =  "INVALID_LICENSE")] 
    InvalidLicense,
    
    /// <summary>
    /// The license is expired.
    /// </summary>
    [EnumMember(Value =  "LICENSE_EXPIRED")] 
    LicenseExpired,
    
    /// <summary>
    /// The node does not have license.
    /// </summary>
    [EnumMember(Value =  "NODE_HAVE_NOT_LICENSE")] 
    NodeHaveNotLicense,

    /// <summary>
    /// The node hardware is incompatible.
    /// </summary>
    [EnumMember(Value =  "INCOMPATIBLE_HARDWARE")] 
    IncompatibleHardware,
    
    /// <summary>
    /// The member name differs from its wire string; keep LICENSE_CAPACITY_EXCEEDED when renaming.
    /// Implicit numbering makes this 8, and the entries after it 9 to 15, so inserting a member
    /// before them shifts their numbers. Valid is 0, so an unset state reads as valid. The
    /// EnumMember strings are the stable names for string serialisers. The per-condition members
    /// below split out the combined NoCompatibleVolumesWasFound check.
    /// </summary>
    [EnumMember(Value =  "LICENSE_CAPACITY_EXCEEDED")]
    LicenseStorageCapacityExceeded,
    
    /// <summary>
    /// All compatibility checks of pool type with target nodes are not satisfied. Validation condition: pool type.
    /// </summary>
    [EnumMember(Value =  "NO_COMPATIBLE_VOLUMES_WAS_FOUND_POOL_TYPE")]
    NoCompatibleVolumesWasFoundPoolType,
    
    /// <summary>
    /// All compatibility checks of pool size with target nodes are not satisfied. Validation condition: pool size.
    /// </summary>
    [EnumMember(Value =  "NO_COMPATIBLE_VOLUMES_WAS_FOUND_POOL_SIZE")]
    NoCompatibleVolumesWasFoundPoolSize,
    
    /// <summary>
    /// All compatibility checks of pool disks with target nodes are not satisfied. Validation condition: pool disks.
    /// </summary>
    [EnumMember(Value =  "NO_COMPATIBLE_VOLUMES_WAS_FOUND_POOL_DISKS")]
    NoCompatibleVolumesWasFoundPoolDisks,
    
    /// <summary>
    /// All compatibility checks of pool disk grops with target nodes are not satisfied. Validation condition: pool disk groups.
    /// </summary>
    [EnumMember(Value =  "NO_COMPATIBLE_VOLUMES_WAS_FOUND_POOL_GROUPS")]
    NoCompatibleVolumesWasFoundPoolGroups,
    
    /// <summary>
    /// All compatibility checks of pool disk size with target nodes are not satisfied. Validation condition: for each pool disk.
    /// </summary>
    [EnumMember(Value =  "NO_COMPATIBLE_VOLUMES_WAS_FOUND_DISK_SIZE")]
    NoCompatibleVolumesWasFoundDiskSize,
    
    /// <summary>
    /// All compatibility checks of pool disk media type with target nodes are not satisfied. Validation condition: for each pool disk media type.
    /// </summary>
    [EnumMember(Value =  "NO_COMPATIBLE_VOLUMES_WAS_FOUND_DISK_MEDIA_TYPE")]
    NoCompatibleVolumesWasFoundDiskMediaType,
    
    /// <summary>
    /// All compatibility checks of volume free space with target nodes are not satisfied. Validation condition: pool free space.
    /// </summary>
    [EnumMember(Value =  "NO_COMPATIBLE_VOLUMES_WAS_FOUND_VOLUME_FREE_SPACE")]
    NoCompatibleVolumesWasFoundVolumeFreeSpace,
}
