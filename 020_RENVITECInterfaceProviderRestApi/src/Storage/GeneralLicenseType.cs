/*
 * Product license types written as lowercase strings, with Unlicensed through Paid numbered 0 to
 * 3. Unlicensed is the value of any field of this type that is never set.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;

/// <summary>
/// Models available license types of the product
/// </summary>
[DataContract, JsonConverter(typeof(StringEnumConverter))]
public enum GeneralLicenseType
{
    [EnumMember(Value = "unlicensed")] Unlicensed = 0,
    [EnumMember(Value = "free")] Free = 1,
    [EnumMember(Value = "trial")] Trial = 2,
    [EnumMember(Value = "paid")] Paid = 3
}
