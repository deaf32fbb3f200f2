/*
 * Carries one storage volume's view on a node: identity, state, owning pool name and pool type,
 * size and free space in bytes, user, mount point, and flags for virtual disks, sync journals,
 * shares and VTLs on it.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoStorageVolume : DtoBase
    {
        public string NodeId { get; set; }

        public string NodeName { get; set; }

        public string Id { get; set; }

        public string VolumeName { get; set; }

        public DtoVolumeState State { get; set; }

        public string Pool { get; set; }

        public long SizeBytes { get; set; }

        public long FreeSpaceBytes { get; set; }

        public DtoVolumeType Type { get; set; }

        public string User { get; set; }

        public bool HasVirtualDisks { get; set; }

        public bool HasSyncJournals { get; set; }

        public bool HasShares { get; set; }

        public bool HasVtls { get; set; }

        /// <summary>
        /// Node is a separate string from NodeId and NodeName; nothing here relates the three.
        /// </summary>
        public string Node { get; set; }

        public string MountPoint { get; set; }

        public bool IsOldVersion { get; set; }

        public bool LimitedSupport { get; set; }

        public DtoPoolType PoolType { get; set; }
    }
}
