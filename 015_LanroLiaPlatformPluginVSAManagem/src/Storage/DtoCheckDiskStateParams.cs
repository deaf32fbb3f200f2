/*
 * Parameter object carrying a single disk name; it adds nothing else to DtoBase.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoCheckDiskStateParams : DtoBase
    {
        public string DiskName { get; set; }
    }
}
