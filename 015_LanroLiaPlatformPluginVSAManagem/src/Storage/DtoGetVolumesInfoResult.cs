/*
 * Returns details for the requested volumes; each entry repeats the node and volume ids and adds
 * the volume name and its folders.
 */
using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoVolumesInfo : DtoBase
    {
        public List<DtoVolumeDetails> Volumes { get; set; }
    }
    public class DtoVolumeDetails : DtoBase
    {
        public string NodeId { get; set; }
        public string VolumeId { get; set; }
        public string VolumeName { get; set; }
        public string[] Folders { get; set; }
    }
}
