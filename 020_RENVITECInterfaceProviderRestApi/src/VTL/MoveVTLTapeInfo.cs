using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// Request body moving tapes of the library named in the route.
/// </summary>
[DataContract, Serializable]
public class MoveVTLTapeInfo
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "barcodes")]
    public List<string> Barcodes { get; set; }

    [DataMember(Name = "destination")]
    public VtlTapeShelfTypeEnum Destination { get; set; }
}
