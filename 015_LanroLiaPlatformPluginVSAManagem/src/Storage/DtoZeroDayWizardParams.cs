using LanroLia.Common.DTO.Appliance;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    /// <summary>
    /// What the first-start wizard sets on a node: administrator, time zone and host name.
    /// </summary>
    public class DtoZeroDayWizardParams
    {
        public string NodeId { get; set; }

        public DtoAdministrationLoginParams AdministrationLoginParams { get; set; }

        public DtoTimeZoneSettings TimeZoneConfig { get; set; }

        public string HostName { get; set; }
    }
}
