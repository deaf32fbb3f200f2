/*
 * The kind of access a user account has; Newtonsoft writes it by member name, not number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;

/// <summary>
/// REST form of DtoAccessModifiersType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum AccessModifiersType
{
    Regular = 0x00,
    Internal = 0x01,
    VCenter = 0x02
}
