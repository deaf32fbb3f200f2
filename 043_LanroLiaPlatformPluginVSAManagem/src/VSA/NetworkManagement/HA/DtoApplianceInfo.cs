/*
 * Pairs a storage appliance with its storage node type so the two travel together as one value.
 * Both properties stay settable after construction.
 */
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;

namespace LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA
{
    class DtoApplianceInfo
    {
        public IStorageAppliance Appliance { get; set; }    
        public DtoStorageNodeType Type { get; set; }

        public DtoApplianceInfo(IStorageAppliance appliance, DtoStorageNodeType type)
        {
            Appliance = appliance;
            Type = type;
        }
    }
}
