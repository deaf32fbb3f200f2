/*
 * Pairs a node identifier with the identifier of its synchronization journal volume. Because the
 * class is a DataContract, only these two DataMember properties appear in JSON.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoNodeSyncJournal.
/// </summary>
[DataContract, Serializable]
public class NodeSyncJournalModel
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "synchronizationJournalVolumeId")]
    public string SynchronizationJournalVolumeId { get; set; }
}
