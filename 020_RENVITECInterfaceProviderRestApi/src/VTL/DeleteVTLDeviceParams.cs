/*
 * Deletes a VTL device identified by node, VTL id and library name. RemoveData is a plain bool, so
 * an omitted "removeData" field reads as false.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoDeleteVTLDeviceParams.
/// </summary>
[DataContract, Serializable]
public class DeleteVTLDeviceParams
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "vtlId")]
    public string VtlId { get; set; }

    [DataMember(Name = "libraryName")]
    public string LibraryName { get; set; }

    [DataMember(Name = "removeData")]
    public bool RemoveData { get; set; }
}
