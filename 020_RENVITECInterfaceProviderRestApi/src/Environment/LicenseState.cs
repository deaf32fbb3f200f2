/*
 * License states written as lowercase strings through their EnumMember values. The numbers run
 * from 0 for None to 3 for Licensed, so reordering the members would change stored numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

/// <summary>
/// Models the license state
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum LicenseState
{
    [EnumMember(Value = "none")] None = 0,
    [EnumMember(Value = "free")] Free = 1,
    [EnumMember(Value = "trial")] Trial = 2,
    [EnumMember(Value = "licensed")] Licensed = 3,
}
