/*
 * Request body that names the pool to delete by "poolId" and the target node by "nodeId".
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;

[DataContract, Serializable]
public class DeletePoolParams
{
    #region Autoproperties

    [DataMember(Name = "poolId")]
    public string PoolId { get; set; }

    #endregion

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
