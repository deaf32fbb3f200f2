/*
 * Actions that can be applied to a system service, written as names rather than numbers by the
 * Newtonsoft string converter. With no explicit numbers, the values follow declaration order, with
 * Start as 0.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params;

/// <summary>
/// Models available action with a service
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum SystemServiceStateEnum
{
    [DataMember(Name = "start")] Start,
    [DataMember(Name = "stop")] Stop,
    
    [DataMember(Name = "restart")]
    Restart
}
