/*
 * Sets write protection On or Off for the barcoded tapes of one VTL on a node.
 * WriteProtectTapeInfo carries the same node, barcodes and status but no VTL id.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoWriteProtectTapeParams.
/// </summary>
[DataContract, Serializable]
public class WriteProtectTapeParams
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "vtlId")]
    public string VtlId { get; set; }

    [DataMember(Name = "barcodes")]
    public List<string> Barcodes { get; set; }

    [DataMember(Name = "status")]
    public WriteProtectTapeEnum Status { get; set; }
}
