/*
 * Request to set the HA sync priority of one disk on one node.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoEditHaSyncPriority.
/// </summary>
[DataContract, Serializable]
public class EditHaSyncPriority
{
    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    [DataMember(Name = "diskId")]
    public string DiskId { get; set; }

    /// <summary>
    /// Takes an HaSyncPriorityEnum value; node id and disk id choose the disk it applies to.
    /// </summary>
    [DataMember(Name = "syncPriority")]
    public HaSyncPriorityEnum SyncPriority { get; set; }
}
