using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

/// <summary>
/// The log level the service runs with (DtoLogSettings).
/// </summary>
[DataContract]
public class LogSettingsModel : ModelObject
{
    [DataMember(Name = "logLevel")]
    public LogLevelType LogLevel { get; set; }
}
