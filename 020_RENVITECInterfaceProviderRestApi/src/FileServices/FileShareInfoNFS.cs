using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareInfoNFS.
/// </summary>
[DataContract, Serializable]
public class FileShareInfoNFS : FileShareInfo
{
    [DataMember(Name = "accessSettings")]
    public FileShareAccessSettingsNFS? AccessSettings { get; set; }
}
