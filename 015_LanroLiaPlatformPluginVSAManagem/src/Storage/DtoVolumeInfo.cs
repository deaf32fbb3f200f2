/*
 * Holds one volume's identifying strings; Id and VolumeId are separate properties, and nothing
 * here links them.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// Identifies one storage volume.
    /// </summary>
    public class DtoVolumeInfo : DtoBase
    {
        public string Id { get; set; }

        public string VolumeName { get; set; }

        public string NodeId { get; set; }

        public string VolumeId { get; set; }
    }
}
