/*
 * Groups asynchronous NVMe-oF operations aimed at an HA partner: creating and removing the partner
 * HA device, changing partner HA channels, listing partner volumes by serial number and preparing
 * the SPDK environment for a node. Each member except GetPartnersAsync takes an ICommandContext.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.DTO;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK
{
    interface IPartnerNvmfManagement
    {
        Task CreateHaPartnerDevice(HaDeviceCreationParams haLocalParams, ICommandContext context);

        Task ChangePartnerHaChannelsAsync(string partnerApplianceId, PartnerHaCommunicationChannelsConfig partnerChannels, ICommandContext context);

        Task RemoveHaPartnerDevice(string serialNumber, ICommandContext context);

        Task<IEnumerable<StorageVirtualVolume>> GetPartnersAsync(string serialNumber);

        Task PrepareSpdkEnvironmentAsync(string nodeId, ICommandContext context);
    }
}
