using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

/// <summary>
/// Access mode of a permission, mapped to and from DtoAccessType by name.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum AccessType
{
    None,
    Read,
    Write,
    ReadWrite,
    Configure,
    Full,
    All
}
