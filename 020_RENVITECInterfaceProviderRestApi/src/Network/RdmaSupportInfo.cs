/*
 * Reports, per adapter and node, whether RDMA is supported.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Network;

/// <summary>
/// REST form of DtoRdmaSupportInfo.
/// </summary>
[DataContract, Serializable]
public class RdmaSupportInfo
{
    /// <summary>
    /// Adapter name and node id together identify which adapter this entry describes.
    /// </summary>
    [DataMember(Name = "adapterName")]
    public string AdapterName { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    /// <summary>
    /// A bool, so an entry built without this value reads false.
    /// </summary>
    [DataMember(Name = "supportRdma")]
    public bool SupportRdma { get; set; }
}
