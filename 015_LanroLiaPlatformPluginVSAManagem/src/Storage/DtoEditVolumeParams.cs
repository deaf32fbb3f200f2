/*
 * Requests that one volume be resized to a new size in bytes.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoEditVolumeParams : DtoBase
    {
        public string VolumeId { get; set; }
        public long NewSizeBytes { get; set; }
    }
}
