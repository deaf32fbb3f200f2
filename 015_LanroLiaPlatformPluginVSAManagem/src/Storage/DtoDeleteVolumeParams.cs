/*
 * Carries the volume descriptions to delete, starting with an empty list rather than null.
 */
using System.Collections.Generic;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoDeleteVolumeParams : DtoBase
    {
        public List<DtoVolumeInfo> Volumes { get; set; } = new List<DtoVolumeInfo>();
    }
}
