/*
 * Queries details for several volumes in one call; each entry pairs a node id with a volume id.
 */
using LanroLia.DTO;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoGetVolumesInfo : DtoBase
    {
        public List<DtoGetVolumeInfoParam> Volumes { get; set; }
    }
    public class DtoGetVolumeInfoParam
    {
        public string NodeId { get; set; }
        public string VolumeId { get; set; }
    }
}
