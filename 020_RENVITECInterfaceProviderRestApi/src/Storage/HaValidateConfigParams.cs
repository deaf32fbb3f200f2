/*
 * Request to validate an HA configuration across the listed nodes for one virtual disk and
 * protocol.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// REST form of DtoHaValidateConfigParams.
/// </summary>
[DataContract, Serializable]
public class HaValidateConfigParams
{
    /// <summary>
    /// One NodeInfo per node taking part, each with its node id, node type and volume id.
    /// </summary>
    [DataMember(Name = "nodes")]
    public List<NodeInfo> Nodes { get; set; }

    [DataMember(Name = "virtualDiskSerialId")]
    public string VirtualDiskSerialId { get; set; }

    /// <summary>
    /// ISCSI is 0 and NVFM is 1.
    /// </summary>
    [DataMember(Name = "protocol")]
    public HaValidateProtocol Protocol { get; set; }

    /// <summary>
    /// A bool, so storage validation stays on unless this is sent as true.
    /// </summary>
    [DataMember(Name = "disableStorageValidation")]
    public bool DisableStorageValidation { get; set; }
}
