/*
 * Create request for an SMB share: the base fields plus SMB access settings under the
 * "accessSettings" key.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareCreateParamsSMB.
/// </summary>
[DataContract, Serializable]
public class FileShareCreateParamsSMB : FileShareCreateParams
{
    [DataMember(Name = "accessSettings")]
    public FileShareAccessSettingsSMB AccessSettings { get; set; }
}
