/*
 * Request to remove HA partners from a disk, chosen by their target names.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoDeleteHaPartnerParams.
/// </summary>
[DataContract, Serializable]
public class HaPartnerDeleteParams
{
    /// <summary>
    /// Force and RemoveData are separate bools, and each stays false unless it is sent.
    /// </summary>
    [DataMember(Name = "force")]
    public bool Force { get; set; }

    [DataMember(Name = "removeData")]
    public bool RemoveData { get; set; }

    /// <summary>
    /// Partners are named by target name and not by node id.
    /// </summary>
    [DataMember(Name = "partnerTargetNames")]
    public string[] PartnerTargetNames { get; set; }

    [DataMember(Name = "diskId")]
    public string DiskId { get; set; }
}
