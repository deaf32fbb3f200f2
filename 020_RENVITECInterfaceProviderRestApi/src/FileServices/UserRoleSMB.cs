using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoUserRoleSMB.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum UserRoleSMB
{
    User,
    Administrator
}
