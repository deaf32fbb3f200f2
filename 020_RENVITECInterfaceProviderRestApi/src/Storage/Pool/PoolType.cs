/*
 * Lists the storage pool layouts, each serialized as a fixed lowercase snake-case string from its
 * EnumMember value rather than from its member name.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool {
  [DataContract]
  [JsonConverter(typeof(StringEnumConverter))]
  public enum PoolType {
    /// <summary>
    /// HW_RAID is 0, the default of an unset PoolType field, so a pool whose type was never
    /// assigned serializes as hw_raid.
    /// </summary>
    [EnumMember( Value = "hw_raid" )]
    HW_RAID,
    [EnumMember( Value = "zfs_stripe" )]
    ZFS_Stripe,
    [EnumMember( Value = "zfs_mirror" )]
    ZFS_Mirror,
    [EnumMember( Value = "zfs_raid_z" )]
    ZFS_RAIDZ,
    [EnumMember( Value = "zfs_raid_z2" )]
    ZFS_RAIDZ2,
    [EnumMember( Value = "zfs_raid_z3" )]
    ZFS_RAIDZ3,
    /// <summary>
    /// The mdadm texts put the level digits in their own underscore segment, as in mdadm_raid_10,
    /// while the zfs texts end in raid_z2 or raid_z3.
    /// </summary>
    [EnumMember( Value = "mdadm_raid_0" )]
    MDADM_RAID_0,
    [EnumMember( Value = "mdadm_raid_1" )]
    MDADM_RAID_1,
    [EnumMember( Value = "mdadm_raid_5" )]
    MDADM_RAID_5,
    [EnumMember( Value = "mdadm_raid_6" )]
    MDADM_RAID_6,
    [EnumMember( Value = "mdadm_raid_10" )]
    MDADM_RAID_10,
    [EnumMember( Value = "mdadm_raid_50" )]
    MDADM_RAID_50,
    [EnumMember( Value = "mdadm_raid_60" )]
    MDADM_RAID_60,
    /// <summary>
    /// The JSON texts spell "stripped" exactly as the member names do. Clients match on these exact
    /// strings.
    /// </summary>
    [EnumMember( Value = "zfs_stripped_mirror" )]
    ZFS_Stripped_Mirror,
    [EnumMember( Value = "zfs_stripped_raid_z" )]
    ZFS_Stripped_RAIDZ,
    [EnumMember( Value = "zfs_stripped_raid_z2" )]
    ZFS_Stripped_RAIDZ2,
    [EnumMember( Value = "zfs_stripped_raid_z3" )]
    ZFS_Stripped_RAIDZ3
  }
}
