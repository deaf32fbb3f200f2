/*
 * Two severity levels, written as "info" and "warning". Info has value 0 and is therefore the
 * default.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params {
  [DataContract]
  [JsonConverter(typeof(StringEnumConverter))]
  public enum SeverityType {
[EnumMember(Value = "info")]
Info,
[EnumMember(Value = "warning")]
Warning
  }
}
