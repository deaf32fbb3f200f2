/*
 * Turns requests for virtual volumes and HA partners, given as REST models, into plugin commands.
 * Each write method builds a VSACommandMetadata.EntityDescriptor typed as VirtualDisk and maps its
 * input to the matching DTO through Mapper. It passes both to a base-class executor with a command
 * name and an uppercase action key, and returns an AsyncOperationResult. Reads go through
 * ExecuteGetCommand and are mapped to VolumeModel, the alias for the REST VirtualVolume model.
 * Many write methods first call GetVirtualVolumes only to find a disk's display name for the
 * descriptor, and three also ask the injected storage-nodes provider for the local node.
 */
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualDisk;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.VirtualVolume;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualDisk;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.VirtualVolume;
using VolumeModel = RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes.VirtualVolume;
using DtoVirtualVolumeRegisterParams = LanroLia.Storage.Management.DTO.DtoVirtualVolumeRegisterParams;
using DtoVirtualVolumeCompletedParams = LanroLia.Storage.Management.DTO.DtoVirualVolumeCompletedParams;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
    /// <summary>
    /// Besides what the base class holds, the only state is the nodes provider, so public methods
    /// can be called in any order. Each write that resolves a disk name issues an extra
    /// GetVirtualVolumes command before its own.
    /// </summary>
    internal class VirtualVolumesProvider : DataServiceAdapterBase, IVirtualVolumesProvider
    {
        /// <summary>
        /// Read only by GetStorageNodes, which MarkAsSynchronization, HaSynchronization and
        /// EditMaintenanceMode use to find the local node.
        /// </summary>
        private IStorageNodesServiceProvider _nodesServiceProvider;

        public VirtualVolumesProvider(SessionContext sessionContext,
                                  IPluginServiceProvider pluginServiceProvider,
                                  IStorageNodesServiceProvider nodesServiceProvider)
            : base(sessionContext, pluginServiceProvider)
        {
            // Stored as given; the constructor does not check it for null.
            _nodesServiceProvider = nodesServiceProvider;
        }

        /// <summary>
        /// Returns the volumes reported for nodeId as REST models, never null, so callers can apply
        /// FirstOrDefault directly to the result.
        /// </summary>
        public IEnumerable<VolumeModel> GetVirtualVolumes(string nodeId, bool groupByLun)
        {
            // Arguments go into the object array by position, so nodeId must come before
            // groupByLun. A null response and a response with null Items both end up as null here.
            var items = ExecuteGetCommand<DtoList<DtoVirtualVolume>>("GetVirtualVolumes",
                                                                 new object[] { nodeId, groupByLun })?.Items;

            if (items != null)
            {
                // The second argument true is passed unchanged to Mapper.MapItems for every read
                // in this class.
                return Mapper.MapItems<VolumeModel>(items, true);
            }

            // Returning an empty sequence instead of null is why a failed lookup in the write
            // methods gives a null disk rather than an exception.
            return Enumerable.Empty<VolumeModel>();
        }

        /// <summary>
        /// nodeId is used twice: as the descriptor's EntityId and as the first positional argument,
        /// ahead of the mapped DTO.
        /// </summary>
        public AsyncOperationResult CreateVirtualVolume(string nodeId, VirtualVolumeCreateParams param)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = nodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = param.Name
            };

            // The action key CREATE_VIRTUAL_DISK is shared with CreateHaVirtualDisk, both NVMe-oF
            // create methods and the register/complete pair.
            return ExecuteReferencedTaskCommand("CreateVirtualVolume",
                                                "CREATE_VIRTUAL_DISK",
                                                entityDescriptor,
                                                new object[] { nodeId, Mapper.Map<DtoVirtualVolumeCreateParams>(param) });
        }

        /// <summary>
        /// Uses the same input model and DTO as CreateVirtualVolume, but passes no separate node
        /// id. Nodes must have at least one entry, because the first entry's NodeId labels the
        /// descriptor.
        /// </summary>
        public AsyncOperationResult CreateHaVirtualDisk(VirtualVolumeCreateParams param)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = param.Nodes[0].NodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = param.Name
            };

            // Only the mapped DTO is sent, so the node list travels inside it.
            return ExecuteReferencedTaskCommand("CreateHaVirtualDisk",
                                                "CREATE_VIRTUAL_DISK",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoVirtualVolumeCreateParams>(param) });
        }

        public AsyncOperationResult ChangeHaCommunicationChannels(HaCommunicationChannelsConfig haCommunicationChannelsConfig)
        {
            // Volumes are requested with an empty node id and without LUN grouping, only to find
            // the target disk for the descriptor.
            var volumes = GetVirtualVolumes(string.Empty, false);
            // Volumes with a null Id are skipped by the ?? false. If no Id matches VirtualDiskId,
            // disk stays null, the descriptor gets a null EntityId and EntityName, and the command
            // is still sent.
            VolumeModel disk = volumes?.FirstOrDefault(x => x.Id?.Equals(haCommunicationChannelsConfig.VirtualDiskId) ?? false);

            // Unlike the synchronization methods, both EntityId and EntityName come from the
            // resolved disk, not from a node.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = disk?.Id,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name
            };

            return ExecuteReferencedTaskCommand("ChangeHaCommunicationChannels",
                                                "CHANGE_HA_COMMUNICATION_CHANNELS",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoHaCommunicationChannelsConfig>(haCommunicationChannelsConfig) });
        }

        /// <summary>
        /// Same lookup and descriptor as ChangeHaCommunicationChannels. It differs in the command
        /// name and the DTO type, but the action key CHANGE_HA_COMMUNICATION_CHANNELS is the same.
        /// </summary>
        public AsyncOperationResult ChangePartnerHaCommunicationChannels(PartnerHaCommunicationChannelsConfig haCommunicationChannelsConfig)
        {
            var volumes = GetVirtualVolumes(string.Empty, false);
            VolumeModel disk = volumes?.FirstOrDefault(x => x.Id?.Equals(haCommunicationChannelsConfig.VirtualDiskId) ?? false);

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = disk?.Id,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name
            };

            return ExecuteReferencedTaskCommand("ChangePartnerHaCommunicationChannels",
                                                "CHANGE_HA_COMMUNICATION_CHANNELS",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoPartnerHaCommunicationChannelsConfig>(haCommunicationChannelsConfig) });
        }

        public AsyncOperationResult MarkAsSynchronization(HaSynchronizationParams syncParams)
        {
            // The node query has no node filter and all extra details switched off; the first node
            // with IsLocal set is used.
            StorageNode localNode = GetStorageNodes(null,
                              false,
                              false,
                              false).FirstOrDefault(x => x.IsLocal);

            var volumes = GetVirtualVolumes(string.Empty, false);
            // The disk is looked up only to supply EntityName; a miss leaves the name null.
            VolumeModel disk = volumes?.FirstOrDefault(x => x.Id?.Equals(syncParams.DiskId) ?? false);

            // EntityId comes from the local node, not from the disk, so the descriptor names the
            // node running the request.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = localNode.Id,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name
            };

            return ExecuteReferencedTaskCommand("MarkAsSynchronization",
                                                "MARK_HA_SYNCHRONIZATION",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoHaSynchronizationParams>(syncParams) });
        }

        /// <summary>
        /// Takes the same input and builds the same descriptor as MarkAsSynchronization. Only the
        /// command name and the action key differ: START_HA_SYNCHRONIZATION here,
        /// MARK_HA_SYNCHRONIZATION there.
        /// </summary>
        public AsyncOperationResult HaSynchronization(HaSynchronizationParams syncParams)
        {
            StorageNode localNode = GetStorageNodes(null,
                              false,
                              false,
                              false).FirstOrDefault(x => x.IsLocal);

            var volumes = GetVirtualVolumes(string.Empty, false);
            VolumeModel disk = volumes?.FirstOrDefault(x => x.Id?.Equals(syncParams.DiskId) ?? false);

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = localNode.Id,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name
            };

            return ExecuteReferencedTaskCommand("HaSynchronization",
                                                "START_HA_SYNCHRONIZATION",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoHaSynchronizationParams>(syncParams) });
        }

        public AsyncOperationResult EditHaSynchronizationPriority(EditHaSyncPriority editParams)
        {
            // The lookup is limited to editParams.NodeId, and that same id becomes EntityId. Only
            // the disk name comes from the looked-up volume.
            var volumes = GetVirtualVolumes(editParams.NodeId, false);
            VolumeModel disk = volumes?.FirstOrDefault(x => x.Id?.Equals(editParams.DiskId) ?? false);

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = editParams.NodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name
            };

            return ExecuteReferencedTaskCommand("EditHaSynchronizationPriority",
                                                "CHANGE_HA_SYNCHRONIZATION_PRIORITY",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoEditHaSyncPriority>(editParams) });
        }

        /// <summary>
        /// Follows the MarkAsSynchronization pattern: the local node supplies EntityId and the disk
        /// found by DiskId supplies the name.
        /// </summary>
        public AsyncOperationResult EditMaintenanceMode(EditMaintenanceModeParams editParams)
        {
            StorageNode localNode = GetStorageNodes(null,
                              false,
                              false,
                              false).FirstOrDefault(x => x.IsLocal);

            var volumes = GetVirtualVolumes(string.Empty, false);
            VolumeModel disk = volumes?.FirstOrDefault(x => x.Id?.Equals(editParams.DiskId) ?? false);

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = localNode.Id,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name
            };

            return ExecuteReferencedTaskCommand("EditMaintenanceMode",
                                                "CHANGE_MAINTENANCE_MODE",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoEditMaintenanceMode>(editParams) });
        }

        /// <summary>
        /// No lookup is done. The caller's VolumeId and Name go straight into the descriptor.
        /// </summary>
        public AsyncOperationResult CreateNvmfVirtualVolume(NvmfVirtualVolumeCreationParams creationParams)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = creationParams.VolumeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = creationParams.Name
            };

            return ExecuteReferencedTaskCommand("CreateNvmfVirtualVolume",
                                                "CREATE_VIRTUAL_DISK",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoNvmfVirtualVolumeCreationParams>(creationParams) });
        }

        public AsyncOperationResult CreateHaNvmfVirtualVolume(HaNvmfVirtualVolumeCreationParams creationParams)
        {
            // First() requires at least one node. The ?. only covers a null first element, which
            // leaves EntityId null.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = creationParams.Nodes.First()?.VolumeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = creationParams.Name
            };

            return ExecuteReferencedTaskCommand("CreateHaNvmfVirtualVolume",
                                                "CREATE_VIRTUAL_DISK",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoHaNvmfVirtualVolumeCreationParams>(creationParams) });
        }

        /// <summary>
        /// The descriptor is labelled with the device's SerialNumber and BDevAioName, not with any
        /// volume id or name.
        /// </summary>
        public AsyncOperationResult CreateHaNvmfPartnerDevice(NvmfHaDeviceCreationParams creationParams)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = creationParams.SerialNumber,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = creationParams.BDevAioName
            };

            // The command name sent is CreateHaNvmfPartner, not the method's name, so renaming the
            // method does not change what is executed.
            return ExecuteReferencedTaskCommand("CreateHaNvmfPartner",
                                                "ADD_HA_PARTNER",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoNvmfHaDeviceCreationParams>(creationParams) });
        }

        public AsyncOperationResult RemoveHaNvmfPartnerDevice(NvmfHaPartnerDeletionParams deletionParams)
        {
            var volumes = GetVirtualVolumes(string.Empty, false);
            // Matches on IscsiLun against the Nqn, not on Id; volumes whose IscsiLun is null are
            // skipped.
            VolumeModel disk = volumes?.FirstOrDefault(x => x.IscsiLun?.Equals(deletionParams.Nqn) ?? false);

            // If no volume matches, both EntityId and EntityName fall back to the Nqn, so the
            // descriptor is never empty when Nqn is set.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = disk?.Id ?? deletionParams.Nqn,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name ?? deletionParams.Nqn
            };

            return ExecuteReferencedTaskCommand("RemoveHaNvmfPartner",
                                                "REMOVE_HA_PARTNER",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoNvmfHaPartnerDeletionParams>(deletionParams) });
        }
        
        public AsyncOperationResult AddHaPartner(HaPartnerAddParams param)
        {
            // The lookup is limited to param.NodeId, which also becomes EntityId; the disk
            // supplies only the name.
            var volumes = GetVirtualVolumes(param.NodeId, false);
            VolumeModel disk = volumes?.FirstOrDefault(x => x.Id?.Equals(param.DiskId) ?? false);

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = param.NodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name
            };
            // Shares the ADD_HA_PARTNER action key with CreateHaNvmfPartnerDevice.
            return ExecuteReferencedTaskCommand("AddHaPartner",
                                                "ADD_HA_PARTNER",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoAddHaPartnerParams>(param) });
        }

        public AsyncOperationResult RemoveHaPartner(HaPartnerDeleteParams param)
        {
            var volumes = GetVirtualVolumes(string.Empty, false);
            // Unlike AddHaPartner, the lookup here uses an empty node id.
            VolumeModel disk = volumes?.FirstOrDefault(x => x.Id?.Equals(param.DiskId) ?? false);

            // EntityId lists all partner target names joined by commas: targets "a" and "b" give
            // "a,b", and an empty list gives an empty string.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = string.Join(",", param.PartnerTargetNames),
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name
            };

            return ExecuteReferencedTaskCommand("RemoveHaPartner",
                                                "REMOVE_HA_PARTNER",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoDeleteHaPartnerParams>(param) });
        }

        /// <summary>
        /// No lookup is done. The caller's VirtualVolumeName labels the descriptor, and nodeId is
        /// sent ahead of the DTO, as in CreateVirtualVolume.
        /// </summary>
        public AsyncOperationResult DeleteVirtualVolume(string nodeId, VirtualVolumeDeleteParamsModel param)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = nodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = param.VirtualVolumeName
            };

            return ExecuteReferencedTaskCommand("DeleteVirtualVolume",
                                                "DELETE_VIRTUAL_DISK",
                                                entityDescriptor,
                                                new object[] { nodeId, Mapper.Map<DtoVirtualVolumeDeleteParams>(param) });
        }

        /// <summary>
        /// Same shape as DeleteVirtualVolume. The name in the edit params labels the descriptor,
        /// even though it is one of the values being edited.
        /// </summary>
        public AsyncOperationResult EditVirtualVolume(string nodeId, VirtualVolumeEditParams param)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = nodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = param.Name
            };

            return ExecuteReferencedTaskCommand("EditVirtualVolume",
                                                "EDIT_VIRTUAL_DISK",
                                                entityDescriptor,
                                                new object[] { nodeId, Mapper.Map<DtoVirtualVolumeEditParams>(param) });
        }


        public AsyncOperationResult ChangeAccessRights(ChangeAccessRightsParamsModel param)
        {
            // The lookup is limited to the node whose access rights are being changed.
            var volumes = GetVirtualVolumes(param.NodeId, false);
            // Walks from volume to appliance to session/ACL entry to its initiator. String ==
            // compares ordinally, and any missing step yields null instead of throwing.
            string initiator = volumes
                ?.FirstOrDefault(v => param.VirtualDiskId == v.Id)
                ?.Appliances
                ?.FirstOrDefault(a => a.ApplianceId == param.NodeId)
                ?.SessionAndACLs
                ?.FirstOrDefault(s => s.Id == param.InitiatorId)
                ?.Initiator;

            // A null or empty initiator falls back to the raw InitiatorId. For example, if no
            // session has Id InitiatorId, EntityName is InitiatorId itself.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = param.NodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = string.IsNullOrEmpty(initiator) ? param.InitiatorId : initiator
            };

            return ExecuteReferencedTaskCommand("ChangeAccessRights",
                                                "CHANGE_ACCESS_RIGHTS",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoChangeAccessRightsParams>(param) });
        }

        public AsyncOperationResult ChangeSyncStrategy(ChangeSyncStrategyModel model)
        {
            var volumes = GetVirtualVolumes(model.NodeId, false);
            // The disk is found by DiskId within the list for model.NodeId; a miss leaves the name
            // null.
            VolumeModel disk = volumes?.FirstOrDefault(x => x.Id?.Equals(model.DiskId) ?? false);

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = model.NodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = disk?.Name
            };

            // The command name sent is ChangeHaSyncStrategy, not the method's name.
            return ExecuteReferencedTaskCommand("ChangeHaSyncStrategy",
                                                "CHANGE_HA_SYNC_STRATEGY",
                                                entityDescriptor,
                                                new object[] { Mapper.Map<DtoChangeSyncStrategyParams>(model) });
        }

        /// <summary>
        /// A private pass-through so that the three local-node lookups share one call site.
        /// </summary>
        private IEnumerable<StorageNode> GetStorageNodes(string nodeId,
                                                     bool includeNetworkAdapters,
                                                     bool includeSshInfo,
                                                     bool includeHardwareInfo)
        {
            // The arguments are forwarded unchanged; this method does no filtering or caching.
            return _nodesServiceProvider.GetStorageNodes(nodeId, 
                                                         includeNetworkAdapters,
                                                         includeSshInfo,
                                                         includeHardwareInfo);
        }
        
        /// <summary>
        /// Unlike the other write methods, this uses ExecuteInternalReferencedCommand and sets the
        /// execution type explicitly.
        /// </summary>
        public AsyncOperationResult RegisterIscsiHaCreationTask(VirtualVolumeRegisterParams registerParams)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = registerParams.NodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = registerParams.Name
            };

            // The command runs with CommandExecutionType.IrpProcessorInExternalProcess, and its
            // response is kept only for its TaskId.
            var commandResponse = ExecuteInternalReferencedCommand("RegisterIscsiHaCreationTask", 
                                                                   "CREATE_VIRTUAL_DISK", 
                                                                   CommandExecutionType.IrpProcessorInExternalProcess, 
                                                                   entityDescriptor, 
                                                                   new object[] { Mapper.Map<DtoVirtualVolumeRegisterParams>(registerParams) });
            
            // Only the task id from the response is wrapped, so callers follow the operation by
            // that id alone.
            return new AsyncOperationResult(commandResponse.TaskId);
        }

        /// <summary>
        /// Pairs with RegisterIscsiHaCreationTask: it uses the same executor, execution type and
        /// CREATE_VIRTUAL_DISK action key, but labels the descriptor with VolumeName instead of
        /// Name.
        /// </summary>
        public AsyncOperationResult CompleteIscsiHaCreationTask(VirtualVolumeCompletedParams completeParams)
        {
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = completeParams.NodeId,
                EntityTypeInfo = VSACommandEntityType.VirtualDisk,
                EntityName = completeParams.VolumeName
            };

            // The input is mapped to the Storage.Management DTO referred to by the
            // DtoVirtualVolumeCompletedParams alias at the top of the file.
            var commandResponse = ExecuteInternalReferencedCommand("CompleteIscsiHaCreationTask", 
                                                                   "CREATE_VIRTUAL_DISK", 
                                                                   CommandExecutionType.IrpProcessorInExternalProcess, 
                                                                   entityDescriptor, 
                                                                   new object[] { Mapper.Map<DtoVirtualVolumeCompletedParams>(completeParams) });

            // As in the register method, the result carries only the response's task id.
            return new AsyncOperationResult(commandResponse.TaskId);
        }
    }
}
