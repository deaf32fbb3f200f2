/*
 * Update request for an NFS share: the base fields plus optional NFS access settings.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareUpdateParamsNFS.
/// </summary>
[DataContract, Serializable]
public class FileShareUpdateParamsNFS : FileShareUpdateParams
{
    [DataMember(Name = "accessSettings")]
    public FileShareAccessSettingsNFS? AccessSettings { get; set; }
}
