/*
 * Time sync source. StringEnumConverter together with EnumMember makes JSON carry "host" or "ntp"
 * instead of 0 or 1, while the numeric values stay fixed for casts.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models
{
    [DataContract]
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TimeSynchronizationMode
    {
        [VisibleMember("IDS_ENUM_TIME_SYNC_MODE_HOST")]
        [EnumMember(Value = "host")]
        HOST = 0,

        [VisibleMember("IDS_ENUM_TIME_SYNC_MODE_NTP")]
        [EnumMember(Value = "ntp")]
        NTP = 1
    }
}
