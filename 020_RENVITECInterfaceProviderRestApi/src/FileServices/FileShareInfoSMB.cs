/*
 * File share description for SMB, adding nullable SMB access settings.
 */
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.FileServices;

/// <summary>
/// REST form of DtoFileShareInfoSMB.
/// </summary>
[DataContract, Serializable]
public class FileShareInfoSMB : FileShareInfo
{
    /// <summary>
    /// A const, so it is not serialized; code compares or sets ObjectType against it.
    /// </summary>
    public const string CurrentObjectType = "file_share_info_smb.1.0";

    [DataMember(Name = "accessSettings")]
    public FileShareAccessSettingsSMB? AccessSettings { get; set; }
}
