/*
 * Request body for creating a pool on one node from chosen disks and layout settings.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;

/// <summary>
/// REST form of DtoCreationPoolParams.
/// </summary>
[DataContract, Serializable]
public class CreationPoolParamsModel
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    /// <summary>
    /// PoolType sets the layout; NumberOfGroups goes with it.
    /// </summary>
    [DataMember(Name = "poolType")]
    public PoolType PoolType { get; set; }

    [DataMember(Name = "numberOfGroups")]
    public int NumberOfGroups { get; set; }

    /// <summary>
    /// Disk ids used as pool members; HotSpareDisks lists separate ids kept aside as spares.
    /// </summary>
    [DataMember(Name = "disksId")]
    public List<string> DisksId { get; set; }

    [DataMember(Name = "hotSpareDisks")]
    public List<string> HotSpareDisks { get; set; }

    /// <summary>
    /// Units follow the key names: ChunkSizeBytes is in bytes while StripSizeKb is in kilobytes, so
    /// 64 KB is 65536 in the first and 64 in the second.
    /// </summary>
    [DataMember(Name = "chunkSizeBytes")]
    public long ChunkSizeBytes { get; set; }

    /// <summary>
    /// A bool, so unless it is sent as true the pool is not marked for creation without hot spares.
    /// </summary>
    [DataMember(Name = "createWithoutHotSpareDisks")]
    public bool CreateWithoutHotSpareDisks { get; set; }

    /// <summary>
    /// This and ClusterSizeBytes are nullable, so a missing key stays null and is kept apart from
    /// an explicit 0.
    /// </summary>
    [DataMember(Name = "stripSizeKb")]
    public long? StripSizeKb { get; set; }

    [DataMember(Name = "clusterSizeBytes")]
    public long? ClusterSizeBytes { get; set; }

    /// <summary>
    /// Nullable: null means the key was not given, which differs from ClearMethod.None (0); Unmap
    /// is 1 and WriteZeroes is 2.
    /// </summary>
    [DataMember(Name = "clearMethod")]
    public ClearMethod? ClearMethod { get; set; }
}
