/*
 * Describes one VTL device: its id, name, node and target name, its library type, the VTLTape
 * entries it holds, and its VTLDeviceSlots counts. Each is a DataMember under the camel-case JSON
 * name shown.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoVTLDevice.
/// </summary>
[DataContract, Serializable]
public class VTLDeviceModel
{
    [DataMember(Name = "id")]
    public string Id { get; set; }

    [DataMember(Name = "name")]
    public string Name { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "targetName")]
    public string TargetName { get; set; }

    [DataMember(Name = "libraryType")]
    public VTLLibraryType LibraryType { get; set; }

    [DataMember(Name = "tapesInfo")]
    public List<VTLTape> TapesInfo { get; set; }

    [DataMember(Name = "slots")]
    public VTLDeviceSlots Slots { get; set; }
}
