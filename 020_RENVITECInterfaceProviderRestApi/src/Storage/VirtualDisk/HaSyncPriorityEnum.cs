/*
 * Names the HA synchronization priority choices; the string enum converter writes and reads each
 * one in JSON as its member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoHaSyncPriorityEnum.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum HaSyncPriorityEnum
{
    Unknown = 0,
    Balanced = 1,
    FasterSynchronization = 2,
    FasterClientProcessing = 3,
    Witness = 4
}
