using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoUserAccessLevelSMB.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum UserAccessLevelSMB
{
    NoAccess,
    ReadOnly,
    ReadWrite
}
