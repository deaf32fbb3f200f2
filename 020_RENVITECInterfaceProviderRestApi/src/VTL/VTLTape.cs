/*
 * Describes one virtual tape: its location, LTO type, barcode, used and total bytes, dedup ratio
 * as text, and the volume it belongs to. The sizes are ulong, so negative JSON numbers fail to
 * deserialize.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoVTLTape.
/// </summary>
[DataContract, Serializable]
public class VTLTape
{
    [DataMember(Name = "location")]
    public string Location { get; set; }

    [DataMember(Name = "type")]
    public VTLTapeType Type { get; set; }

    [DataMember(Name = "barcode")]
    public string Barcode { get; set; }

    [DataMember(Name = "usedInBytes")]
    public ulong UsedInBytes { get; set; }

    [DataMember(Name = "sizeInBytes")]
    public ulong SizeInBytes { get; set; }

    [DataMember(Name = "dedupRatio")]
    public string DedupRatio { get; set; }

    /// <summary>
    /// Deduplication and WriteProtected are nullable, so each stays null when its field is absent.
    /// </summary>
    [DataMember(Name = "deduplication")]
    public bool? Deduplication { get; set; }

    [DataMember(Name = "volumeName")]
    public string VolumeName { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }

    [DataMember(Name = "writeProtected")]
    public bool? WriteProtected { get; set; }
}
