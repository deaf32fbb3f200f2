using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;

/// <summary>
/// Request body naming the pool to delete.
/// </summary>
[DataContract, Serializable]
public class DeletePoolParams
{
    #region Autoproperties

    [DataMember(Name = "poolId")]
    public string PoolId { get; set; }

    #endregion
}
