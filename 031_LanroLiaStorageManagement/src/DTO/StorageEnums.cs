/*
 * Numeric enumerations shared by the storage DTOs for disk, pool, volume and service states, pool
 * layouts, storage kinds and replication. Every member has an explicit value, so reordering the
 * members keeps their numbers. Changing a value changes what any stored or transmitted integer
 * means.
 */
using System;

namespace LanroLia.Storage.Management.DTO
{
    #region Enums

    /// <summary>
    /// Online is 0, so an unset disk state reads as Online.
    /// </summary>
    public enum PhysicalDiskState
    {
        Online = 0,
        Ready = 1,
        Failed = 2,
        Offline = 3,
        Missing = 4,
        RWProtecrted = 5,
        InUse = 6,
        Reserved = 7,
        Degraded = 8
    }

    /// <summary>
    /// None is 0, so an unset clear method reads as None.
    /// </summary>
    public enum PoolClearMethod
    {
        None = 0,
        Unmap = 1,
        WriteZeroes = 2
    }

    /// <summary>
    /// HW_RAID (0) is the default and is separate from the level-specific HW_RAID0 to HW_RAID60 (20
    /// to 26). UNKNOWN is 65535, so values 28 to 65534 are unused.
    /// </summary>
    public enum PoolType
    {
        HW_RAID = 0,
        ZFS_Stripe = 1,
        ZFS_Mirror = 2,
        ZFS_RAIDZ = 3,
        ZFS_RAIDZ2 = 4,
        ZFS_RAIDZ3 = 5,
        MDADM_RAID_0 = 6,
        MDADM_RAID_1 = 7,
        MDADM_RAID_5 = 8,
        MDADM_RAID_6 = 9,
        MDADM_RAID_10 = 10,
        MDADM_RAID_50 = 11,
        MDADM_RAID_60 = 12,
        ZFS_Stripped_Mirror = 13,
        ZFS_Stripped_RAIDZ = 14,
        ZFS_Stripped_RAIDZ2 = 15,
        ZFS_Stripped_RAIDZ3 = 16,
        CSAL_RAID_0 = 17,
        CSAL_CONCAT = 18,
        SINGLE_DISK_NO_RESILIENCY = 19,
        HW_RAID0 = 20,
        HW_RAID1 = 21,
        HW_RAID5 = 22,
        HW_RAID6 = 23,
        HW_RAID10 = 24,
        HW_RAID50 = 25,
        HW_RAID60 = 26,
        OPEN_CAS = 27,
        UNKNOWN = 65535
    }

    /// <summary>
    /// NONE is 0, SIMPLE through THREE_WAY are 1 to 3, and ERROR is 4. A numeric test such as value
    /// &gt;= TWO_WAY therefore also matches ERROR.
    /// </summary>
    [Serializable]
    public enum ReplicationFactorType
    {
        NONE = 0,
        SIMPLE = 1,
        TWO_WAY = 2,
        THREE_WAY = 3,
        ERROR = 4
    }

    public enum StateType
    {
        Online = 0,
        Offline = 1,
        Maintenance = 2,
        NotLicensed = 3,
        Active = 4,
        Creating = 5,
        Missing = 6
    }

    /// <summary>
    /// Success is 0, so an unset status code reads as Success.
    /// </summary>
    public enum StatusCode
    {
        Success = 0,
        Failed = 1,
        InvalidParameters = 2
    }

    /// <summary>
    /// Online is 0, so an unset storage state reads as Online and not as Missing (10).
    /// </summary>
    public enum StorageState
    {
        Online = 0,
        Offline = 1,
        Resync = 2,
        Reshape = 3,
        Recovery = 4,
        Check = 5,
        Degraded = 6,
        Broken = 7,
        Failed = 8,
        Suspended = 9,
        Missing = 10
    }

    /// <summary>
    /// Hardware is 0 and is the default. The legacy kinds (3, 4) are numbered after ZFS and are not
    /// next to Hardware and MD.
    /// </summary>
    public enum StorageType
    {
        Hardware = 0,
        MD = 1,
        ZFS = 2,
        HardwareLegacyV1 = 3,
        MDLegacyV1 = 4,
        CSAL = 5,
        SingleDisk = 6,
        OpenCAS = 7
    }

    /// <summary>
    /// Unknown is 0, so an unset availability is neither Available nor Unavailable.
    /// </summary>
    public enum VirtualVolumeAvailabilityState
    {
        Unknown = 0,
        Available = 1,
        Unavailable = 2
    }

    public enum VirtualVolumeType
    {
        /// <summary>
        /// Zero is the default, so an unset type reads as a MiveRel image file.
        /// </summary>
        MiveRelImageFile = 0,
        MiveRelHa = 1,
        SpdkNvmf = 2,
        SpdkNvmfHa = 3
    }

    /// <summary>
    /// Unmounted is 0 and is the default volume state.
    /// </summary>
    public enum VolumeState
    {
        Unmounted = 0,
        Mounted = 1,
        Claimed = 2,
        Unclaimed = 3,
        Reserved = 4
    }

    /// <summary>
    /// Standard is 0 and is the default; StandardLegacyV1 is 3.
    /// </summary>
    public enum VolumeType
    {
        Standard = 0,
        BackupRepository = 1,
        Raw = 2,
        StandardLegacyV1 = 3
    }

    #endregion
}
