/*
 * Declares the mutating operations on the SPDK NVMe-oF target: pools, volumes, simple and HA LUNs,
 * HA partner devices, HA channel changes, settings and service reinitialization. Every member
 * returns a Task.
 */
using LanroLia.Common.Command;
using LanroLia.Storage.Management.Storage.Host;
using LanroLia.Storage.Management.Storage.VirtualVolume;
using System;
using System.Threading.Tasks;

namespace LanroLia.Storage.Management.SPDK
{
    interface ISpdkNvmfChanger
    {
        Task<HostStoragePool> CreatePoolAsync(SpdkCreationPoolParams poolParams);

        Task RemovePoolAsync(PoolDeleteParams deleteParams);

        Task CreateVolumeAsync(VolumeCreationParams creationParams);

        Task RemoveVolumeAsync(VolumeDeleteParams deleteParams);

        Task<SpdkVirtualVolume> CreateSimpleLunAsync(LunCreationParams creationParams);

        /// <summary>
        /// The Func&lt;Task&gt; handler is handed to the implementation for the point after the
        /// local LUN is created; the command context is passed alongside it.
        /// </summary>
        Task<SpdkVirtualVolume> CreateHaLun(HaLunCreationParams creationParams, 
            Func<Task> localLunCreatedHandler, ICommandContext context);

        Task<SpdkVirtualVolume> CreateHaPartnerDevice(HaDeviceCreationParams haDeviceParams);

        /// <summary>
        /// RemoveLunAsync returns an SpdkHaVirtualVolume, while the LUN creation methods return
        /// SpdkVirtualVolume.
        /// </summary>
        Task<SpdkHaVirtualVolume> RemoveLunAsync(LunDeleteParams deleteParams, ICommandContext context);

        Task ChangeHaCommunicationChannelsAsync(HaCommunicationChannelsConfig haCommunicationChannelsConfig, ICommandContext context);

        Task ChangePartnerHaChannelsAsync(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig);

        /// <summary>
        /// GetSettings is asynchronous despite lacking the Async suffix; ChangeSettingsAsync
        /// returns an SpdkSettings value after the change.
        /// </summary>
        Task<SpdkSettings> GetSettings();

        Task<SpdkSettings> ChangeSettingsAsync(SpdkSettings settings);

        Task ReinitializeServiceAsync();
    }
}
