/*
 * Request body for creating a storage pool on a node. It carries the pool type, the group count,
 * the data disk IDs and optional hot-spare disk IDs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;

[DataContract, Serializable]
public class CreationPoolParams
{
    #region Autoproperties

    [DataMember(Name = "pool_type")]
    public PoolType PoolType { get; set; }

    [DataMember(Name = "number_of_groups")]
    public int NumberOfGroups { get; set; }

    [DataMember(Name = "disks")]
    public List<string> Disks { get; set; }

    [DataMember(Name = "hot_spare_disks")]
    public List<string> HotSpareDisks { get; set; }

    #endregion

    #region Calculated properties

    /// <summary>
    /// True when the hot-spare list is null or empty. For null, ?. yields null, and null != true
    /// holds; an empty list gives false != true, which is also true; a list with one disk gives
    /// true != true, which is false.
    /// </summary>
    public bool CreateWithoutHotSpareDisks => HotSpareDisks?.Any() != true;

    #endregion

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }
}
