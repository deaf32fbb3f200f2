/*
 * Request to add HA partners to a disk, with journal settings, a failover strategy and the partner
 * nodes.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoAddHaPartnerParams.
/// </summary>
[DataContract, Serializable]
public class HaPartnerAddParams
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "diskId")]
    public string DiskId { get; set; }

    /// <summary>
    /// Volume id for the synchronization journal, given alongside its type.
    /// </summary>
    [DataMember(Name = "synchronizationJournalVolumeId")]
    public string SynchronizationJournalVolumeId { get; set; }

    [DataMember(Name = "synchronizationJournalType")]
    public SynchronizationJournalType SynchronizationJournalType { get; set; }

    /// <summary>
    /// FailoverStrategyType value for the HA disk.
    /// </summary>
    [DataMember(Name = "failoverStrategy")]
    public FailoverStrategyType FailoverStrategy { get; set; }

    /// <summary>
    /// An array with one StorageNodeParams per partner node.
    /// </summary>
    [DataMember(Name = "nodes")]
    public StorageNodeParams[] Nodes { get; set; }
}
