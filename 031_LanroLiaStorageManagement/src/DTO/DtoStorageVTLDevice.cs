using LanroLia.Storage.Management.DTO.VTL;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// Tapes is a count held separately from TapesInfo.Count and OfflineShelves.Count, and nothing
    /// here keeps them in step. UsedCapacity is a long, while the per-tape UsedInBytes values are
    /// ulong.
    /// </summary>
    public class DtoStorageVTLDevice
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Virtual library name
        /// </summary>
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// Heart beat path (datafs.img)
        /// </summary>
        public string FilePath { get; set; } = string.Empty;

        /// <summary>
        /// Virtual library state
        /// </summary>
        public DeviceState State { get; set; }

        /// <summary>
        /// Virtual library type
        /// </summary>
        public DtoStorageVTLLibraryType LibraryType { get; set; }

        /// <summary>
        /// Tapes count
        /// </summary>
        public int Tapes { get; set; }

        /// <summary>
        /// Total used capacity in bytes of all tapes
        /// </summary>
        public long UsedCapacity { get; set; }

        /// <summary>
        /// Volume name at creation
        /// </summary>
        public string VolumeName { get; set; } = string.Empty;

        /// <summary>
        /// Volume id at creation
        /// </summary>
        public string VolumeId { get; set; } = string.Empty;

        /// <summary>
        /// Node id
        /// </summary>
        public string NodeId { get; set; } = string.Empty;

        /// <summary>
        /// Node name
        /// </summary>
        public string NodeName { get; set; } = string.Empty;

        /// <summary>
        /// iSCSI qualified name
        /// </summary>
        public string IQN { get; set; } = string.Empty;

        /// <summary>
        /// Inserted tapes
        /// </summary>
        public List<DtoStorageVTLTape> TapesInfo { get; set; } = new List<DtoStorageVTLTape>();

        /// <summary>
        /// Offline tapes
        /// </summary>
        public List<DtoStorageVTLTape> OfflineShelves { get; set; } = new List<DtoStorageVTLTape>();

        /// <summary>
        /// Device slots
        /// </summary>
        public DtoStorageVTLDeviceSlots Slots { get; set; } = new DtoStorageVTLDeviceSlots();
    }
}
