/*
 * Declares virtual volume management: listing, creating, editing and deleting volumes; Ha partners
 * and communication channels; synchronization, maintenance mode, access rights and sync strategy;
 * Nvmf volume and partner device variants; and registering and completing an iSCSI Ha creation
 * task. Every change returns an asynchronous operation result, and only the listing returns data
 * directly.
 */
using System.Collections.Generic;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces
{
    public interface IVirtualVolumesProvider
    {
        /// <summary>
        /// groupByLun defaults to false, so a caller that omits it asks for the listing without
        /// grouping by LUN.
        /// </summary>
        IEnumerable<VirtualVolume> GetVirtualVolumes(string nodeId, bool groupByLun = false);
        AsyncOperationResult CreateVirtualVolume(string nodeId, VirtualVolumeCreateParams param);
        AsyncOperationResult CreateHaVirtualDisk(VirtualVolumeCreateParams param);
        /// <summary>
        /// Channel changes for the local side and for the partner are separate calls with distinct
        /// config types.
        /// </summary>
        AsyncOperationResult ChangeHaCommunicationChannels(HaCommunicationChannelsConfig haCommunicationChannelsConfig);
        AsyncOperationResult ChangePartnerHaCommunicationChannels(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig);
        AsyncOperationResult AddHaPartner(HaPartnerAddParams param);
        AsyncOperationResult RemoveHaPartner(HaPartnerDeleteParams param);
        AsyncOperationResult DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParamsModel param);
        /// <summary>
        /// MarkAsSynchronization and HaSynchronization share the same parameter type, so one
        /// HaSynchronizationParams value fits either call.
        /// </summary>
        AsyncOperationResult MarkAsSynchronization(HaSynchronizationParams syncParams);
        AsyncOperationResult HaSynchronization(HaSynchronizationParams syncParams);
        AsyncOperationResult EditVirtualVolume(string nodeId, VirtualVolumeEditParams virtualVolumeEditsParams);
        AsyncOperationResult EditMaintenanceMode(EditMaintenanceModeParams editParams);
        AsyncOperationResult EditHaSynchronizationPriority(EditHaSyncPriority editParams);
        AsyncOperationResult ChangeAccessRights(ChangeAccessRightsParamsModel changeAccessRightsParams);
        AsyncOperationResult ChangeSyncStrategy(ChangeSyncStrategyModel changeSyncStrategyModel);

        /// <summary>
        /// The Nvmf members use their own parameter types, apart from the VirtualVolumeCreateParams
        /// used by the other create calls.
        /// </summary>
        AsyncOperationResult CreateNvmfVirtualVolume(NvmfVirtualVolumeCreationParams creationParams);

        AsyncOperationResult CreateHaNvmfVirtualVolume(HaNvmfVirtualVolumeCreationParams creationParams);

        AsyncOperationResult CreateHaNvmfPartnerDevice(NvmfHaDeviceCreationParams creationParams);

        AsyncOperationResult RemoveHaNvmfPartnerDevice(NvmfHaPartnerDeletionParams deletionParamsParams);
        
        /// <summary>
        /// Registration and completion of the iSCSI Ha creation task are separate calls, each with
        /// its own parameter type.
        /// </summary>
        AsyncOperationResult RegisterIscsiHaCreationTask(VirtualVolumeRegisterParams registerParams);
        
        AsyncOperationResult CompleteIscsiHaCreationTask(VirtualVolumeCompletedParams virualVolumeDeleteParams);
    }
}
