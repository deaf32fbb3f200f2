/*
 * Describes virtual tape library tapes, plus a request to set write protection on tapes chosen by
 * barcode within one VTL on one node.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL
{
    public class DtoVTLTape
    {
        public string Location { get; set; } = string.Empty;
        public DtoVTLTapeType Type { get; set; }
        public string Barcode { get; set; } = string.Empty;
        /// <summary>
        /// Used and total sizes are unsigned 64-bit byte counts.
        /// </summary>
        public ulong UsedInBytes { get; set; }
        public ulong SizeInBytes { get; set; }
        public string DedupRatio { get; set; } = string.Empty;
        /// <summary>
        /// Nullable flags let a tape report no value for deduplication or write protection.
        /// </summary>
        public bool? Deduplication { get; set; }
        public string VolumeName { get; set; } = string.Empty;
        public string VolumeId { get; set; } = string.Empty;
        public bool? WriteProtected { get; set; }
    }

    public class DtoWriteProtectTapeParams
    {
        public string NodeId { get; set; } = string.Empty;
        public string VtlId { get; set; } = string.Empty;
        /// <summary>
        /// The barcode list starts empty rather than null.
        /// </summary>
        public List<string> Barcodes { get; set; } = new List<string>();
        public DtoWriteProtectTapeEnum Status { get; set; }
    }
}
