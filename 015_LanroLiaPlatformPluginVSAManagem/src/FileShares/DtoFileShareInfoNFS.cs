/*
 * Adds NFS access settings, which may be null, to the shared file-share info type.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

[DataContract]
public class DtoFileShareInfoNFS : DtoFileShareInfo
{
    public DtoFileShareAccessSettingsNFS? AccessSettings { get; set; }
}
