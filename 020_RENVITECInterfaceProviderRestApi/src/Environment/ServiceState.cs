/*
 * Service health states written as camel-case strings such as "notConfigured" and
 * "rebootRequired". Ok is 0, so it is the value of any field of this type that is never set.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

/// <summary>
/// Models available services state
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum ServiceState
{
    [EnumMember(Value = "ok")] Ok = 0,
    [EnumMember(Value = "invalid")] Invalid = 1,
    [EnumMember(Value = "notConfigured")] NotConfigured = 2,
    [EnumMember(Value = "rebootRequired")] RebootRequired = 3
}
