/*
 * Hypervisor kinds written as lowercase strings. Unknown is 0, so a field of this type that is
 * never set reads as unknown.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models;

/// <summary>
/// Models the hypervisor type.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum HypervisorTypeModel
{
    [EnumMember(Value = "unknown")] Unknown = 0,
    [EnumMember(Value = "vmware")] VMware = 1,
    [EnumMember(Value = "hyperv")] HyperV = 2,
    [EnumMember(Value = "kvm")] Kvm = 3
}
