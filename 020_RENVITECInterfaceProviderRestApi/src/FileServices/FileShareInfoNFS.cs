/*
 * File share description for NFS, adding nullable NFS access settings.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareInfoNFS.
/// </summary>
[DataContract, Serializable]
public class FileShareInfoNFS : FileShareInfo
{
    /// <summary>
    /// A const, so it is not serialized; code compares or sets ObjectType against it.
    /// </summary>
    public const string CurrentObjectType = "file_share_info_nfs.1.0";

    [DataMember(Name = "accessSettings")]
    public FileShareAccessSettingsNFS? AccessSettings { get; set; }
}
