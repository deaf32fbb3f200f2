/*
 * Keeps the last reported available version in persistent storage and writes an informational
 * event-log entry when a reported version differs from the stored one, or when nothing is stored
 * yet. The new data is saved before the entry is written.
 */
using System.Linq;
using Newtonsoft.Json;
using LanroLia.Common.Command;
using LanroLia.Common.DTO.Events;
using LanroLia.Common.Log;
using LanroLia.Common.Storage;
using LanroLia.Platform.Plugin.VSAManagement.Events.DataProvider;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Version;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement.Events
{
    public class AvailableVersionManager
    {
        public AvailableVersionManager(IPersistStorage storage)
        {
            provider = new VersionDataProviderJson(storage);
        }

        private VersionDataProviderJson provider;

        public void CreateEventIfNewVersion(DtoVersionData data, ICommandMetadata metadata)
        {
            var lastData = provider.GetObject();

            // With nothing stored, this always logs. An identical version string, compared
            // ordinally, logs nothing and leaves storage as it is.
            if (!string.Equals(lastData?.AvailableVersion, data?.AvailableVersion) || lastData == null)
            {
                provider.SetObject(data);
                // Cuts the string at the first '+', so "2.1.0+abc" is reported as "2.1.0". A
                // string without '+' stays whole, and null data gives a null version.
                string version = data?.AvailableVersion?.Split('+')?.First();
                Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.AvailableNewVersion, metadata, ELogEventSeverity.Informational, string.Format(Info.NEW_SOFTWARE_VERSION, version));
            }
        }
    }
}
