/*
 * Data-contract shape holding two lists of action availabilities, serialized under the JSON keys
 * "maintenance" and "autostart".
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

/// <summary>
/// REST form of DtoAvailableServiceAction.
/// </summary>
[DataContract, Serializable]
public class AvailableServiceAction
{
    [DataMember(Name = "maintenance")]
    public List<ServiceAvailableAction> Maintenance { get; set; }

    [DataMember(Name = "autostart")]
    public List<ServiceAvailableAction> Autostart { get; set; }
}
