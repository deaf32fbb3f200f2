/*
 * Pool layouts, numbered implicitly from HW_RAID at zero. Inserting a member shifts every later
 * value; for example, SINGLE_DISK_NO_RESILIENCY is 19.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public enum DtoPoolType
{
    HW_RAID,
    ZFS_Stripe,
    ZFS_Mirror,
    ZFS_RAIDZ,
    ZFS_RAIDZ2,
    ZFS_RAIDZ3,
    MDADM_RAID_0,
    MDADM_RAID_1,
    MDADM_RAID_5,
    MDADM_RAID_6,
    MDADM_RAID_10,
    MDADM_RAID_50,
    MDADM_RAID_60,
    ZFS_Stripped_Mirror,
    ZFS_Stripped_RAIDZ,
    ZFS_Stripped_RAIDZ2,
    ZFS_Stripped_RAIDZ3,
    CSAL_RAID_0,
    CSAL_CONCAT,
    SINGLE_DISK_NO_RESILIENCY,
    /// <summary>
    /// HW_RAID0 is 20 and is separate from the generic HW_RAID, which is 0.
    /// </summary>
    HW_RAID0,
    HW_RAID1,
    HW_RAID5,
    HW_RAID6,
    HW_RAID10,
    HW_RAID50,
    HW_RAID60,
}
