/*
 * Node roles sent as names; Unknown = 0 is the default, and the later members count up from 1 to
 * 4.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoStorageNodeType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum EditStorageNodeType
{
    Unknown = 0,
    MiveRelStorage,
    MiveRelWitness,
    Storage,
    Datastore
}
