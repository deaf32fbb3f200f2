/*
 * Groups the data types for virtual tape libraries. DtoVTLDevice describes an existing library
 * with its tapes and slot counts. The Params classes carry the inputs for creating or deleting a
 * library and for adding, creating, moving or deleting its tapes. Most requests name their node by
 * NodeId. String members start empty and lists start as new empty lists, so they are not null
 * unless set so.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VTL
{
    /// <summary>
    /// A virtual tape library on one node, with its tapes and slot counts.
    /// </summary>
    public class DtoVTLDevice : DtoBase
    {
        public string Id { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public string NodeId { get; set; } = string.Empty;

        public string TargetName { get; set; } = string.Empty;

        public DtoVTLLibraryType LibraryType { get; set; }

        public List<DtoVTLTape> TapesInfo { get; set; } = new List<DtoVTLTape>();

        public DtoVTLDeviceSlots Slots { get; set; } = new DtoVTLDeviceSlots();
    }

    /// <summary>
    /// These are plain counts that start at zero; no member here relates Available to the other
    /// three.
    /// </summary>
    public class DtoVTLDeviceSlots
    {
        public int Drive { get; set; }

        public int ImportExport { get; set; }

        public int Storage { get; set; }

        public int Available { get; set; }
    }

    public class DtoCreateVTLDeviceParams
    {
        public string NodeId { get; set; } = string.Empty;

        public string VtlDeviceName { get; set; } = string.Empty;

        public DtoVTLLibraryType LibraryType { get; set; }

        public string VolumeId { get; set; } = string.Empty;
    }

    public class DtoDeleteVTLDeviceParams
    {
        public string NodeId { get; set; } = string.Empty;

        public string VtlId { get; set; } = string.Empty;

        public string LibraryName { get; set; } = string.Empty;

        /// <summary>
        /// RemoveData is false unless the caller sets it.
        /// </summary>
        public bool RemoveData { get; set; }
    }

    /// <summary>
    /// New tapes of one LTO generation for a library.
    /// </summary>
    public class DtoAddVTLTapeParams
    {
        /// <summary>
        /// Neither count is range-checked here, so a zero or negative value passes through
        /// unchanged.
        /// </summary>
        public int LTOGeneration { get; set; }

        public int NumberOfTapes { get; set; }
    }

    public class DtoCreateVTLTapeParams
    {
        public string NodeId { get; set; } = string.Empty;

        public string VtlId { get; set; } = string.Empty;

        public DtoVTLTapeType Type { get; set; }

        public int NumberOfTapes { get; set; }
    }

    public class DtoMoveVTLTapeParams
    {
        public string NodeId { get; set; } = string.Empty;

        public string VtlId { get; set; } = string.Empty;

        /// <summary>
        /// Barcodes name the tapes to act on; by default it is an empty list, not null.
        /// </summary>
        public List<string> Barcodes { get; set; } = new List<string>();

        public DtoVtlTapeShelfTypeEnum Destination { get; set; }
    }

    public class DtoDeleteVtlTapesParams
    {
        public string NodeId { get; set; } = string.Empty;

        public string VtlId { get; set; } = string.Empty;

        public List<string> Barcodes { get; set; } = new List<string>();
    }
}
