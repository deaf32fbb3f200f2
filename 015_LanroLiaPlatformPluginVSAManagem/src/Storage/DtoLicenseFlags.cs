/*
 * Carries seven independent on/off switches, one per licensed feature area; nothing here links
 * them, so any combination can be set.
 */
using System;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoLicenseFlags
    {
        public Boolean FileServicesAllowed { get; set; }
        public Boolean VcenterPluginAllowed { get; set; }
        public Boolean BackupRepoAllowed { get; set; }
        public Boolean SwVsanfAllowed { get; set; }
        public Boolean SpdkNvmfAllowed { get; set; }
        public Boolean VtlAllowed { get; set; }
        public Boolean HaAllowed { get; set; }
    }
}
