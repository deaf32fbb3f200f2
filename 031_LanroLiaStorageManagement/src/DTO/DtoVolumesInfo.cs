/*
 * Lists volumes, each tied to a node and holding its id, name and folders.
 */
using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Storage.Management.DTO
{
    public class DtoVolumesInfo : DtoBase
    {
        public List<DtoVolumeDetails> Volumes { get; set; } = new List<DtoVolumeDetails>();
    }

    public class DtoVolumeDetails : DtoBase
    {
        public string NodeId { get; set; } = string.Empty;
        public string VolumeId { get; set; } = string.Empty;
        public string VolumeName { get; set; } = string.Empty;
        /// <summary>
        /// Unlike the strings above, Folders starts null, not empty.
        /// </summary>
        public string[] Folders { get; set; }
    }
}
