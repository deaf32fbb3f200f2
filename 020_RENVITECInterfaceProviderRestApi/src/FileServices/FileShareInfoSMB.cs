using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareInfoSMB.
/// </summary>
[DataContract, Serializable]
public class FileShareInfoSMB : FileShareInfo
{
    [DataMember(Name = "accessSettings")]
    public FileShareAccessSettingsSMB? AccessSettings { get; set; }
}
