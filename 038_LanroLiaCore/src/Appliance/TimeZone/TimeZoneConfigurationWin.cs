/*
 * Captures the local time zone and the system's time zone list once, at construction, and exposes
 * them as read-only snapshots. Calling UpdateTimeZone logs a warning and throws.
 */
using System;
using System.Collections.Generic;
using NLog;
using System.Linq;
using LanroLia.Common.Appliance;
using LanroLia.Common.DTO.Appliance;
using LanroLia.Common.Log;

namespace LanroLia.Core.Appliance.TimeZone
{
    class TimeZoneConfigurationWin : ITimeZoneConfiguration
    {
        public TimeZoneConfigurationWin()
        {
            Initialize();
        }

        private void Initialize()
        {
            var tzLocal = TimeZoneInfo.Local;
            // Maps each time zone Id to its display name; ToDictionary throws if any Id repeats.
            AvailableTimeZoneIds = TimeZoneInfo.GetSystemTimeZones().ToDictionary(p => p.Id, p => p.DisplayName);
            // The sync mode is fixed to NTP with a null server list rather than read from the
            // system.
            TimeZoneSettings = new TimeZoneSettings(tzLocal.Id, EDateTimeSynchronizationMode.NTP, null);
        }

        public TimeZoneSettings TimeZoneSettings { get; private set; }
        public Dictionary<string, string> AvailableTimeZoneIds { get; private set; }

        public void UpdateTimeZone(string timeZoneId, EDateTimeSynchronizationMode timeSyncMode, IEnumerable<string> ntpServers)
        {
            _logger.Warn($"Not implemented fully support time zone settings!");
            // Throws after the warning, so callers must handle NotImplementedException.
            throw new NotImplementedException();
        }


        private static ILogger _logger = PlatformLogManager.GetDefaultLogger();
    }
}
