/*
 * Lists the general license categories, which serialize to JSON and data contracts as the
 * lowercase EnumMember strings rather than as numbers.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;


namespace LanroLia.Platform.InterfaceProvider.LicenseManager.WebService.Models;

[JsonConverter(typeof(StringEnumConverter))]
[DataContract]
public enum GeneralLicenseType
{
    [EnumMember(Value = "unlicensed")] Unlicensed,
    [EnumMember(Value = "free")] Free,
    [EnumMember(Value = "trial")] Trial,
    [EnumMember(Value = "paid")] Paid
}
