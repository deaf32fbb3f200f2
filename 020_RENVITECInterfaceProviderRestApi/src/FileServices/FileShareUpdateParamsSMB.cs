/*
 * Update request for an SMB share: the base fields plus optional SMB access settings.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareUpdateParamsSMB.
/// </summary>
[DataContract, Serializable]
public class FileShareUpdateParamsSMB : FileShareUpdateParams
{
    [DataMember(Name = "accessSettings")]
    public FileShareAccessSettingsSMB? AccessSettings { get; set; }
}
