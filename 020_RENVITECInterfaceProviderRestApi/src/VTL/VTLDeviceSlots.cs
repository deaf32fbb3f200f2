/*
 * Counts a library's slots by kind (drive, import/export and storage) and adds an Available count.
 * All four are plain ints, and nothing here ties them together.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoVTLDeviceSlots.
/// </summary>
[DataContract, Serializable]
public class VTLDeviceSlots
{
    [DataMember(Name = "drive")]
    public int Drive { get; set; }

    [DataMember(Name = "importExport")]
    public int ImportExport { get; set; }

    [DataMember(Name = "storage")]
    public int Storage { get; set; }

    [DataMember(Name = "available")]
    public int Available { get; set; }
}
