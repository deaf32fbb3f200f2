/*
 * Time-zone view built from DtoTimeZoneSettings, exposing the zone id, synchronization mode and
 * NTP servers under snake_case names. The parameterless constructor leaves all three unset.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;
using LanroLia.Common.DTO.Appliance;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.StubModels;

[DataContract]
public class StubTimeZoneSettings : ModelObject
{
    public StubTimeZoneSettings()
    {}

    public StubTimeZoneSettings(DtoTimeZoneSettings settings)
    {
        TimeZoneId = settings.TimeZoneId;
        // Stored as its ToString text so it serializes as a string. Unlike the other two members,
        // this field isn't readonly.
        DateTimeSynchronizationMode = settings.DateTimeSynchronizationMode.ToString();
        NtpServers = settings.NtpServers;
    }

    [DataMember(Name = "time_zone")]
    public readonly string TimeZoneId;

    [DataMember(Name = "time_sync_mode")]
    public string DateTimeSynchronizationMode;

    [DataMember(Name = "ntp_servers_ip")]
    public readonly IEnumerable<string> NtpServers;
}
