/*
 * Creates a VTL device on a node from a device name, a volume id and a VTLLibraryType. The library
 * type is sent by name, for example "HP_MSL8096_LTO8".
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoCreateVTLDeviceParams.
/// </summary>
[DataContract, Serializable]
public class CreateVTLDeviceParams
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "vtlDeviceName")]
    public string VtlDeviceName { get; set; }

    [DataMember(Name = "libraryType")]
    public VTLLibraryType LibraryType { get; set; }

    [DataMember(Name = "volumeId")]
    public string VolumeId { get; set; }
}
