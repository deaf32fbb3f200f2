/*
 * Request to remove an appliance by id; forceRemove and mutualRemove are bools, so each reads as
 * false when missing from the JSON.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Appliance;

/// <summary>
/// REST form of DtoDeleteAppliance.
/// </summary>
[DataContract, Serializable]
public class DeleteAppliance
{
    [DataMember(Name = "applianceId")]
    public string ApplianceId { get; set; }

    [DataMember(Name = "forceRemove")]
    public bool ForceRemove { get; set; }

    [DataMember(Name = "mutualRemove")]
    public bool MutualRemove { get; set; }
}
