/*
 * Request to turn maintenance mode on or off for a disk on a node.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoEditMaintenanceMode.
/// </summary>
[DataContract, Serializable]
public class EditMaintenanceModeParams
{
    [DataMember(Name = "diskId")]
    public string DiskId { get; set; }

    /// <summary>
    /// True means on and false means off; Force is a separate flag.
    /// </summary>
    [DataMember(Name = "state")]
    public bool State { get; set; }

    [DataMember(Name = "nodeId")]
    public string NodeId { get; set; }

    /// <summary>
    /// A bool, so it stays false unless it is sent.
    /// </summary>
    [DataMember(Name = "force")]
    public bool Force { get; set; }
}
