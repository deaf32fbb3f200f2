/*
 * Holds one storage volume's identity, state, pool, capacity and usage flags.
 */
namespace LanroLia.Storage.Management.DTO
{
    public class StorageVolume
    {
        public string NodeId { get; set; } = string.Empty;

        public string NodeName { get; set; } = string.Empty;

        public string Id { get; set; } = string.Empty;

        public string VolumeName { get; set; } = string.Empty;

        public string Node { get; set; } = string.Empty;

        /// <summary>
        /// Unlike the four strings above, this one and the other strings without an initializer
        /// start as null.
        /// </summary>
        public string VolumeFullName { get; set; }

        public string VolumeGroup { get; set; }

        public string VolumeLegacyName { get; set; }

        public VolumeState State { get; set; }

        public string PoolId { get; set; }

        /// <summary>
        /// PoolName
        /// </summary>
        public string Pool { get; set; }

        /// <summary>
        /// Both sizes are in bytes; nothing here keeps FreeSpaceBytes at or below SizeBytes.
        /// </summary>
        public long SizeBytes { get; set; }

        public long FreeSpaceBytes { get; set; }

        public VolumeType Type { get; set; }

        public string User { get; set; }

        public bool HasVirtualDisks { get; set; }

        public bool HasSyncJournals { get; set; }

        public bool HasShares { get; set; }

        public bool HasVtls { get; set; }

        public string MountPoint { get; set; }

        public bool IsZVol { get; set; }

        public bool IsOldVersion { get; set; }

        public bool LimitedSupport { get; set; }

        /// <summary>
        /// Can be passed to StorageTypeByPoolTypeGetter.StorageTypeByPool to get the volume's
        /// storage family.
        /// </summary>
        public PoolType PoolType { get; set; }
    }
}
