using System.Runtime.Serialization;
using LanroLia.Common.Data.Model;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.Environment;

/// <summary>
/// Where the zipped logs were saved (DtoSaveZipLogsSettings).
/// </summary>
[DataContract]
public class SaveZipLogsModel : ModelObject
{
    [DataMember(Name = "logsZipFilePath")]
    public string LogsZipFilePath { get; set; }
}
