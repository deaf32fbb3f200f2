/*
 * Request body setting the host time zone, the time synchronization mode and a list of NTP server
 * addresses.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class HostTimeZoneConfig
  {
    [DataMember(Name = "timeZone")]
    public string TimeZone { get; set; }

    [DataMember(Name = "timeSyncMode")]
    public TimeSynchronizationMode TimeSyncMode { get; set; }

    /// <summary>
    /// Left null, not empty, when the ntpServersIp key is absent from the request.
    /// </summary>
    [DataMember(Name = "ntpServersIp")]
    public List<string> NtpServersIp { get; set; }
  }
}
