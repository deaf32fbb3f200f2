/*
 * Carries the device and serial identifiers that result from adding a partner.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage
{
    public class DtoAddPartnerResultInfo : DtoBase
    {
        public string DeviceId { get; set; }
        public string SerialId { get; set; }
    }
}
