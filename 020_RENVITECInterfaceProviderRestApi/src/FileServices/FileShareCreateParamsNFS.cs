/*
 * Create request for an NFS share: the base fields plus NFS access settings under the
 * "accessSettings" key.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareCreateParamsNFS.
/// </summary>
[DataContract, Serializable]
public class FileShareCreateParamsNFS : FileShareCreateParams
{
    [DataMember(Name = "accessSettings")]
    public FileShareAccessSettingsNFS AccessSettings { get; set; }
}
