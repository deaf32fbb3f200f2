/*
 * Run state of a system service, which Newtonsoft.Json writes as lowercase strings such as
 * "running" or "misconfigured". Unknown has value 0, so an unset field holds it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Models {
  [JsonConverter( typeof(StringEnumConverter) )]
  public enum SystemServiceStatus {
    [EnumMember( Value = "unknown" )] Unknown,
    [EnumMember( Value = "running" )] Running,
    [EnumMember( Value = "stopped" )] Stopped,
    [EnumMember( Value = "stopping" )] Stopping,
    [EnumMember( Value = "starting" )] Starting,
    [EnumMember( Value = "restarting" )] Restarting,
    [EnumMember( Value = "misconfigured" )] Misconfigured
  }
}
