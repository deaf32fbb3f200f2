/*
 * Request body for rebuilding a pool on a node. It lists the disks to remove and the replacement
 * disks, and carries a Replace flag that is false when omitted.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;

[DataContract, Serializable]
public class RebuildPoolParams
{
    #region Autoproperties

    [DataMember(Name = "poolId")]
    public string PoolId { get; set; }

    [DataMember(Name = "removeDisks")]
    public List<string> RemoveDisks { get; set; }

    [DataMember(Name = "replacementDisks")]
    public List<string> ReplacementDisks { get; set; }

    [DataMember(Name = "replace")]
    public bool Replace { get; set; }

    #endregion

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
