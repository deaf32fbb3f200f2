using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// Request body deleting tapes of the library named in the route.
/// </summary>
[DataContract, Serializable]
public class DeleteVtlTapeInfo
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "barcodes")]
    public List<string> Barcodes { get; set; }
}
