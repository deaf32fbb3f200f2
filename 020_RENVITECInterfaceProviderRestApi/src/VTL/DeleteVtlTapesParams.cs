/*
 * Deletes tapes by barcode from the VTL with the given id on a node. DeleteVtlTapeInfo carries the
 * same node and barcodes but no VTL id.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.VTL;

/// <summary>
/// REST form of DtoDeleteVtlTapesParams.
/// </summary>
[DataContract, Serializable]
public class DeleteVtlTapesParams
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "vtlId")]
    public string VtlId { get; set; }

    [DataMember(Name = "barcodes")]
    public List<string> Barcodes { get; set; }
}
