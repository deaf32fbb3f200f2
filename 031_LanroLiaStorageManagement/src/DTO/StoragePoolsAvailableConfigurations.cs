/*
 * Describes which pool layouts can be offered and within what limits, and maps a PoolType to its
 * StorageType. A StoragePoolsAvailableConfigurations holds a list of AvailablePoolLayout, each
 * combining disk counts, a hot spare flag and three settings objects for groups, space and
 * extension options. StorageTypeByPoolTypeGetter is separate static logic that takes the same
 * PoolType values.
 */
namespace LanroLia.Storage.Management.DTO
{
    public class StoragePoolsAvailableConfigurations
    {
        /// <summary>
        /// Starts as an empty list, so a new instance can be enumerated without a null check.
        /// </summary>
        public List<AvailablePoolLayout> AvailablePoolLayouts { get; set; } = new List<AvailablePoolLayout>();
    }

    public class AvailablePoolLayout
    {
        public PoolType Type { get; set; }

        public int MinNumberOfDisks { get; set; }

        public int MaxNumberOfDisks { get; set; }

        public bool HotSpareOptAvailable { get; set; }

        /// <summary>
        /// The three settings objects have no initializer and stay null until assigned.
        /// </summary>
        public GroupsSettings GroupsSettings { get; set; }

        public SpaceSettings SpaceSettings { get; set; }

        public ExtendingMethods ExtendingMethods { get; set; }
    }

    public class GroupsSettings
    {
        public bool NumberOfGroupsOptAvailable { get; set; }

        public int MinNumberOfGroups { get; set; }

        public int MaxDisksInGroup { get; set; }

        public int MinDisksInGroup { get; set; }

        /// <summary>
        /// Both are nullable; null means no PoolType is set.
        /// </summary>
        public PoolType? SwitchToStripe { get; set; }

        public PoolType? SwitchToFlat { get; set; }

        public int? MaxHotSpareNumberLessThan12Disks { get; set; }

        public int? MaxHotSpareNumberMoreThan11Disks { get; set; }
    }

    public class SpaceSettings
    {
        public double UsableCapacityCoefficient { get; set; }

        public string SpaceEfficiency { get; set; } = string.Empty;

        public bool SpaceReservationOptAvailable { get; set; }

        /// <summary>
        /// The percentage and its Min and Max are independent ints; this class does not keep the
        /// value between them.
        /// </summary>
        public int SpaceReservationPercent { get; set; }

        public int SpaceReservationPercentMin { get; set; }

        public int SpaceReservationPercentMax { get; set; }
    }

    public class ExtendingMethods
    {
        public bool AddingDiskOptAvailable { get; set; }

        public bool AddingGroupsOptAvailable { get; set; }

        public bool RemoveHotSpareDiskOptAvailable { get; set; }
    }

    public static class StorageTypeByPoolTypeGetter
    {

        /// <summary>
        /// Groups cases by family: the nine ZFS layouts give ZFS, the seven MDADM ones give MD, and
        /// the two CSAL ones give CSAL. For example, ZFS_Stripped_RAIDZ2 returns ZFS and
        /// MDADM_RAID_50 returns MD.
        /// </summary>
        public static StorageType StorageTypeByPool(PoolType poolType)
        {
            switch (poolType)
            {
                case PoolType.ZFS_Stripe:
                case PoolType.ZFS_Mirror:
                case PoolType.ZFS_RAIDZ:
                case PoolType.ZFS_RAIDZ2:
                case PoolType.ZFS_RAIDZ3:
                case PoolType.ZFS_Stripped_Mirror:
                case PoolType.ZFS_Stripped_RAIDZ:
                case PoolType.ZFS_Stripped_RAIDZ2:
                case PoolType.ZFS_Stripped_RAIDZ3:
                    return StorageType.ZFS;
                case PoolType.MDADM_RAID_0:
                case PoolType.MDADM_RAID_1:
                case PoolType.MDADM_RAID_5:
                case PoolType.MDADM_RAID_6:
                case PoolType.MDADM_RAID_10:
                case PoolType.MDADM_RAID_50:
                case PoolType.MDADM_RAID_60:
                    return StorageType.MD;
                case PoolType.SINGLE_DISK_NO_RESILIENCY:
                    return StorageType.SingleDisk;
                case PoolType.CSAL_RAID_0:
                case PoolType.CSAL_CONCAT:
                    return StorageType.CSAL;
                case PoolType.OPEN_CAS:
                    return StorageType.OpenCAS;
                case PoolType.HW_RAID:
                case PoolType.HW_RAID0:
                case PoolType.HW_RAID1:
                case PoolType.HW_RAID5:
                case PoolType.HW_RAID6:
                case PoolType.HW_RAID10:
                case PoolType.HW_RAID50:
                case PoolType.HW_RAID60:
                    return StorageType.Hardware;
                // Any value not listed, including an out-of-range cast to PoolType, falls back to
                // Hardware, the same result as the explicit HW_RAID cases.
                default:
                    return StorageType.Hardware;
            }

        }
    }
}
