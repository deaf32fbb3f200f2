/*
 * Batches several volume creation requests; the list starts empty rather than null, so items can
 * be added directly.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoCreateVolumesParams : DtoBase
    {
        public List<DtoCreateVolumeParams> Volumes { get; set; } = new List<DtoCreateVolumeParams>();
    }
}
