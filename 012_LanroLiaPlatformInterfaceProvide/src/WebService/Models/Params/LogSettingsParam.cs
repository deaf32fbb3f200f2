/*
 * Request body that sets the log level and may add rotation settings; logLevel must be present,
 * while rotateSetting may be left out and then stays null.
 */
using System;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class LogSettingsParam
  {
    [DataMember(Name = "logLevel", IsRequired = true)]
    public LogLevelType LogLevel { get; set; }

    /// <summary>
    /// Optional rotation settings.
    /// </summary>
    [DataMember(Name = "rotateSetting", IsRequired = false)]
    public LogRotateConfig RotateSetting { get; set; }
  }
}
