/*
 * SMB update request, adding nullable SMB access settings to the base fields.
 */
using System.Runtime.Serialization;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares;

[DataContract]
public class DtoFileShareUpdateParamsSMB : DtoFileShareUpdateParams
{
    public DtoFileShareAccessSettingsSMB? AccessSettings { get; set; }
}
