using LanroLia.Storage.Management.DTO.VTL;
using System;

namespace LanroLia.Storage.Management.DTO
{
    /// <summary>
    /// UsedInBytes and SizeInBytes are ulong. Adding them into the device's long UsedCapacity needs
    /// a checked conversion, because values above long.MaxValue would overflow.
    /// </summary>
    public class DtoStorageVTLTape
    {
        /// <summary>
        /// Tape type: CLN or a regular type
        /// </summary>
        public DtoVTLTapeType Type { get; set; }

        /// <summary>
        /// Tape bar code
        /// </summary>
        public string Barcode { get; set; } = string.Empty;

        /// <summary>
        /// Used bytes in tape
        /// </summary>
        public ulong UsedInBytes { get; set; }

        /// <summary>
        /// Size in bytes
        /// </summary>
        public ulong SizeInBytes { get; set; }

        /// <summary>
        /// Tape deduplication
        /// </summary>
        public bool? Deduplication { get; set; }

        /// <summary>
        /// Deduplication ratio
        /// </summary>
        public string DedupRatio { get; set; } = string.Empty;

        /// <summary>
        /// Null means the write-protect state is unknown or not reported, which is distinct from
        /// false. Deduplication follows the same rule.
        /// </summary>
        public bool? WriteProtected { get; set; } 

        /// <summary>
        /// Tape location
        /// </summary>
        public string Location { get; set; } = string.Empty;

        /// <summary>
        /// Tape path
        /// </summary>
        public string Path { get; set; } = string.Empty;

        /// <summary>
        /// Volume name at creation
        /// </summary>
        public string VolumeName { get; set; } = string.Empty;

        /// <summary>
        /// Volume id at creation
        /// </summary>
        public string VolumeId { get; set; } = string.Empty;
    }
}
