/*
 * Parameter objects for virtual tape library requests: creating and deleting a library device,
 * adding tapes, and acting on tapes chosen by barcode. They hold data only. Every string defaults
 * to empty and every barcode list to an empty list, so a new request has no null strings or lists
 * unless one is assigned.
 */
namespace LanroLia.Storage.Management.DTO.VTL
{
    /// <summary>
    /// Unlike the other requests here, it names no node or library id, only the generation and the
    /// tape count.
    /// </summary>
    public class DtoAddVTLTapeParams
    {
        public int LTOGeneration { get; set; }
        public int NumberOfTapes { get; set; }
    }

    public class DtoCreateVTLDeviceParams
    {
        public string NodeId { get; set; } = string.Empty;
        public string VtlDeviceName { get; set; } = string.Empty;
        public DtoStorageVTLLibraryType LibraryType { get; set; }
        public string VolumeId { get; set; } = string.Empty;
    }

    public class DtoCreateVTLTapeParams
    {
        public string NodeId { get; set; } = string.Empty;
        public string VtlId { get; set; } = string.Empty;
        public DtoVTLTapeType Type { get; set; }
        public int NumberOfTapes { get; set; }
    }

    public class DtoDeleteVTLDeviceParams
    {
        public string NodeId { get; set; } = string.Empty;
        public string VtlId { get; set; } = string.Empty;
        public string LibraryName { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to false when not set.
        /// </summary>
        public bool RemoveData { get; set; }
    }

    public class DtoStorageWriteProtectTapeParams
    {
        public string NodeId { get; set; } = string.Empty;
        public string VtlId { get; set; } = string.Empty;
        /// <summary>
        /// Starts empty, so a request without barcodes lists zero tapes rather than null.
        /// </summary>
        public List<string> Barcodes { get; set; } = new List<string>();
        public DtoStorageWriteProtectTapeEnum Status { get; set; }
    }

    public class DtoStorageMoveVTLTapeParams
    {
        public string NodeId { get; set; } = string.Empty;
        public string VtlId { get; set; } = string.Empty;
        public List<string> Barcodes { get; set; } = new List<string>();
        public DtoStorageVtlTapeShelfTypeEnum Destination { get; set; }
    }

    public class DtoStorageDeleteVtlTapesParams
    {
        public string NodeId { get; set; } = string.Empty;
        public string VtlId { get; set; } = string.Empty;
        public List<string> Barcodes { get; set; } = new List<string>();
    }
}
