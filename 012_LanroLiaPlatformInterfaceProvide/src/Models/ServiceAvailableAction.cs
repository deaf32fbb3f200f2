/*
 * Pairs an action name with a flag for whether that action can be taken, serialized as
 * "actionName" and "available".
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Models;

/// <summary>
/// REST form of DtoServiceAvailableAction.
/// </summary>
[DataContract, Serializable]
public class ServiceAvailableAction
{
    [DataMember(Name = "actionName")]
    public string ActionName { get; set; }

    [DataMember(Name = "available")]
    public bool Available { get; set; }
}
