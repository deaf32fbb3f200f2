/*
 * Parameters for creating a file share: an abstract base holds the share type, node, share name,
 * volume and path on the volume, and each protocol subclass adds its own access settings.
 */
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.FileShares
{
    public abstract class DtoFileShareCreateParams : DtoBase
    {
        public DtoFileShareType FileShareType { get; set; }

        /// <summary>
        /// String members start as empty strings rather than null, so a caller that never sets them
        /// reads an empty value.
        /// </summary>
        public string NodeId { get; set; } = string.Empty;

        public string FileShareName { get; set; } = string.Empty;

        public string VolumeName { get; set; } = string.Empty;

        public string PathOnVolume { get; set; } = string.Empty;
    }

    [DataContract]
    public class DtoFileShareCreateParamsSMB : DtoFileShareCreateParams
    {
        public DtoFileShareAccessSettingsSMB AccessSettings { get; set; }
    }

    [DataContract]
    public class DtoFileShareCreateParamsNFS : DtoFileShareCreateParams
    {
        public DtoFileShareAccessSettingsNFS AccessSettings { get; set; }
    }
}
