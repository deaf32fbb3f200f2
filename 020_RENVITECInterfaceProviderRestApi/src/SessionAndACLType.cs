using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// REST form of DtoSessionAndACLType.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum SessionAndACLType
{
    Initiator = 0,
    ACL = 1
}
