using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// Request body setting the write protection of tapes of the library named in the route.
/// </summary>
[DataContract, Serializable]
public class WriteProtectTapeInfo
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "barcodes")]
    public List<string> Barcodes { get; set; }

    [DataMember(Name = "status")]
    public WriteProtectTapeEnum Status { get; set; }
}
