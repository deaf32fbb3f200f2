/*
 * Host power action. The JSON names differ from the identifiers: SHUTDOWN is written as "powerOff"
 * and REBOOT as "restart".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params {
    [DataContract]
    [JsonConverter( typeof( StringEnumConverter ) )]
    public enum HostPowerActionType {
        [EnumMember( Value = "powerOff" )]
        SHUTDOWN,
        [EnumMember( Value = "restart" )]
        REBOOT
    }
}
