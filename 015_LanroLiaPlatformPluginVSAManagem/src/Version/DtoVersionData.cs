using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Version
{
    /// <summary>
    /// The newest software version available for the appliance (e.g. "1.2.3+build").
    /// </summary>
    public class DtoVersionData : DtoBase
    {
        public string AvailableVersion { get; set; }
    }
}
