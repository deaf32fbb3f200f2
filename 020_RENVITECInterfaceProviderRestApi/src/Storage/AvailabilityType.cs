using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// The type to indicate the terms of availability applied to the pool. It presents the actual
/// terms of availability that the pool can achieve based on the number of physical disks assigned
/// to it
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum AvailabilityType
{
    /// <summary>
    /// Simple is 0, so an unset value reads as simple.
    /// </summary>
    [EnumMember(Value = "simple")] Simple = 0,
    /// <summary>
    /// Every value is snake_case on the wire.
    /// </summary>
    [EnumMember(Value = "not_available")] NotAvailable = 1,
    [EnumMember(Value = "limited_availability")] LimitedAvailability = 2,
    [EnumMember(Value = "highly_available")] HighlyAvailable = 3
}
