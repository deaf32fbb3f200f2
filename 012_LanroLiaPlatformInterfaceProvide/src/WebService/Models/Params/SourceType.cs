/*
 * Origin of a request or item, written as "vCenterPlugin" or "UpdateManager", the same names
 * EntityType uses.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params {
  [DataContract]
  [JsonConverter(typeof(StringEnumConverter))]
  public enum SourceType {
[EnumMember(Value = "vCenterPlugin")]
VCenterPlugin,
[EnumMember(Value = "UpdateManager")]
UpdateManager
  }
}
