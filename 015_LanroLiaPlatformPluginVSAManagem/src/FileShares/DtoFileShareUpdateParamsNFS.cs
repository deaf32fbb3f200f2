/*
 * NFS update request, adding nullable NFS access settings to the base fields.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

[DataContract]
public class DtoFileShareUpdateParamsNFS : DtoFileShareUpdateParams
{
    public DtoFileShareAccessSettingsNFS? AccessSettings { get; set; }
}
