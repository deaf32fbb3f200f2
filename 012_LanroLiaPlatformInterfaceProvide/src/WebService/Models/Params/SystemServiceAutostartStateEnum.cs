/*
 * Requested autostart change for a system service, either enable or disable. Newtonsoft.Json
 * writes it as a string rather than a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [JsonConverter( typeof( StringEnumConverter ) )]
    public enum SystemServiceAutostartStateEnum
    {
        [DataMember(Name = "enable")]
        Enable,
        [DataMember(Name = "disable")]
        Disable,
    }

}
