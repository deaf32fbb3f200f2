/*
 * Pool edit request that reuses the creation fields and adds the pool ID, sent as "Id". It also
 * carries lists of disks and hot spares to add and of hot spares to remove.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;

public class EditingPoolParams : CreationPoolParams
{
    #region Autoproperties

    [DataMember(Name = "Id")]
    public string PoolId { get; set; }

    [DataMember(Name = "new_disks")]
    public List<string> NewDisks { get; set; }

    [DataMember(Name = "new_hot_spare_disks")]
    public List<string> NewHotSpareDisks { get; set; }

    [DataMember(Name = "removeHotSpareDisks")]
    public List<string> RemoveHotSpareDisks { get; set; }

    #endregion
}
