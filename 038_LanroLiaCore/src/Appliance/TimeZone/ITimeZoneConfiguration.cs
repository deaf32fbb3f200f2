/*
 * Contract for reading the current time zone settings, listing the selectable time zone ids, and
 * applying a zone with its synchronization mode and NTP servers.
 */
using System.Collections.Generic;
using LanroLia.Common.Appliance;
using LanroLia.Common.DTO.Appliance;

namespace LanroLia.Core.Appliance.TimeZone
{
    internal interface ITimeZoneConfiguration
    {
        TimeZoneSettings TimeZoneSettings { get; }
        Dictionary<string, string> AvailableTimeZoneIds { get; }
        void UpdateTimeZone(string timeZoneId, EDateTimeSynchronizationMode timeSyncMode, IEnumerable<string> ntpServers);
    }

}
