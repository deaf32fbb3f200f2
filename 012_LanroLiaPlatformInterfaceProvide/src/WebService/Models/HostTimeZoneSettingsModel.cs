/*
 * Carries host time settings for the REST API: the current local time and UTC timestamp, the time
 * zone id, the sync mode, the NTP servers, and a map of selectable zones. The DTO constructor
 * takes both clock values from this machine at the moment of construction and copies the rest from
 * the DTO. It leaves AvailableTimeZoneIds unset, so that map stays null unless a caller assigns
 * it.
 */
using Newtonsoft.Json;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Data.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.Serialization;
using LanroLia.Utils;
using LanroLia.Utils.JsonConverters;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models
{
    [Serializable]
    [DataContract]
    public class HostTimeZoneSettingsModel:ModelObject
    {
        [JsonConverter(typeof (JsonLocalDateTimeConverter))]
        [DataMember(Name = "local_time_now")]
        public DateTime LocalTimeNow { get; set; }
        [DataMember(Name = "utc_timestamp")]
        public long UtcTimestamp { get; set; }
        [VisibleMember("IDS_HOST_TIME_SETTINGS_TIMEZONE")]
        [DataMember(Name = "time_zone")]
        public string TimeZoneId { get; set; }
        [VisibleMember("IDS_HOST_TIME_SETTINGS_TIMESYNCMODE")]
        [DataMember(Name = "time_sync_mode")]
        public TimeSynchronizationMode TimeSyncMode { get; set; }
        [VisibleMember("IDS_HOST_TIME_SETTINGS_NTPSERVERS")]
        [DataMember(Name = "ntp_servers_ip")]
        public ICollection<string> NtpServersIp { get; set; }
        [VisibleMember("IDS_HOST_TIME_SETTINGS_AVAILAVLETIMEZONES")]
        [DataMember(Name = "available_time_zone")]
        public Dictionary<string, string> AvailableTimeZoneIds { get; set; }        

        /// <summary>
        /// Leaves every property at its default, for serializers that need a parameterless
        /// constructor.
        /// </summary>
        public HostTimeZoneSettingsModel()
        {
            
        }

        public HostTimeZoneSettingsModel(DtoTimeZoneSettings dtoTimeZoneSettings)
        {
            LocalTimeNow = DateTime.Now;
            // The two clocks are read by separate calls, so LocalTimeNow and UtcTimestamp can
            // differ by the time that passes between them.
            UtcTimestamp = DateTime.UtcNow.ToUnixTimeMilliseconds();
            TimeZoneId = dtoTimeZoneSettings.TimeZoneId;
            // The cast maps by underlying number: 0 becomes HOST and 1 becomes NTP. Any other
            // number yields an enum value without a name.
            TimeSyncMode = (TimeSynchronizationMode)dtoTimeZoneSettings.DateTimeSynchronizationMode;
            // ToList copies the servers, so later changes to the DTO collection do not show here.
            // A null NtpServers throws ArgumentNullException.
            NtpServersIp = dtoTimeZoneSettings.NtpServers.ToList();
        }
    }
}
