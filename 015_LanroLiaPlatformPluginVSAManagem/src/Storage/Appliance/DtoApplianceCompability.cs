/*
 * Reports an appliance check result along with the node's name, appliance version, raw capacity in
 * bytes, and pool and volume counts.
 */
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Appliance
{
    public class DtoApplianceCompability : DtoBase
    {
        public DtoApplianceRequestEnum Result { get; set; }
        public string NodeName { get; set; }
        public string ApplianceVersion { get; set; }
        public long RawCapacityBytes { get; set; }
        public int PoolsCount { get; set; }
        public int VolumesCount { get; set; }
    }
}
