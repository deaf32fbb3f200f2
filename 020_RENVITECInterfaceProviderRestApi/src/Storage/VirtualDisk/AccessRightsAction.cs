using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;

/// <summary>
/// REST form of DtoAccessRightsAction.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum AccessRightsAction
{
    Deny = 0,
    AllowAll = 1
}
