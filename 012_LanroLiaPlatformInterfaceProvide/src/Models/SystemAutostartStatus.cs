/*
 * Autostart state of a system service, which Newtonsoft.Json writes as lowercase strings such as
 * "enabled" or "masked". Unknown comes first with value 0, so an unset field holds it.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Models
{
  [JsonConverter( typeof( StringEnumConverter ) )]
  public enum SystemAutostartStatus {
    [EnumMember( Value = "unknown" )] 
    Unknown,
    [EnumMember( Value = "enabled" )] 
    Enabled,
    [EnumMember( Value = "disabled" )] 
    Disabled,
    [EnumMember( Value = "static" )] 
    Static,
    [EnumMember( Value = "masked" )] 
    Masked,
    [EnumMember( Value = "indirect" )] 
    Indirect,
    [EnumMember( Value = "generated" )] 
    Generated
  }
}
