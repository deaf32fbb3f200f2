/*
 * Request to switch a disk's synchronization journal type, with journal details per node.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoChangeSyncStrategyParams.
/// </summary>
[DataContract, Serializable]
public class ChangeSyncStrategyModel
{
    [DataMember(Name = "diskId")]
    public string DiskId { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    /// <summary>
    /// New journal type; the entries in Nodes describe the journal on each node.
    /// </summary>
    [DataMember(Name = "newType")]
    public SynchronizationJournalType NewType { get; set; }

    /// <summary>
    /// An array with one NodeSyncJournalModel per node.
    /// </summary>
    [DataMember(Name = "nodes")]
    public NodeSyncJournalModel[] Nodes { get; set; }
}
