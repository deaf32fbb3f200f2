/*
 * Runs storage volume operations for nodes as commands through the base adapter, mapping between
 * the API models and their DTOs. Reads go through ExecuteGetCommand and map the DTO result back.
 * Changes go through ExecuteReferencedTaskCommand with an entity descriptor that names the
 * affected node and volumes, and they return an AsyncOperationResult. Edit, assign and delete
 * first call GetStorageVolumes to find readable volume names for that descriptor.
 */
using System.Collections.Generic;
using System.Linq;
using LanroLia.Common.DTO;
using LanroLia.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
    [ServiceImplementation(typeof(IStorageVolumesProvider))]
    internal class StorageVolumesProvider :
        DataServiceAdapterBase, IStorageVolumesProvider
    {
        public StorageVolumesProvider(SessionContext sessionContext,
            IPluginServiceProvider pluginServiceProvider)
            : base(sessionContext, pluginServiceProvider)
        {
        }

        public IEnumerable<StorageVolume> GetStorageVolumes(string nodeId)
        {
            var dtoResult = ExecuteGetCommand<DtoList<DtoStorageVolume>>("GetStorageVolumes", nodeId);
            // A null result or null Items gives an empty sequence instead of null, so DeleteVolume
            // can chain on it through SelectMany.
            return dtoResult?.Items != null ? Mapper.MapItems<StorageVolume>(dtoResult.Items, true) : Enumerable.Empty<StorageVolume>();
        }

        public AsyncOperationResult CreateVolumes(CreateVolumesParams createVolumesParams)
        {
            // Only the first volume supplies the descriptor's node and name, and First throws if
            // Volumes is empty. A batch spanning several nodes is therefore reported, and sent,
            // under the first node.
            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = createVolumesParams.Volumes.First().NodeId,
                EntityTypeInfo = VSACommandEntityType.StorageVolume,
                EntityName = createVolumesParams.Volumes.First().VolumeName
            };

            // For example, one volume gives CREATE_STORAGE_VOLUME and three give
            // CREATE_STORAGE_VOLUMES.
            var commandKey = createVolumesParams.Volumes.Count == 1 ? "CREATE_STORAGE_VOLUME" : "CREATE_STORAGE_VOLUMES";

            return ExecuteReferencedTaskCommand("CreateStorageVolume", commandKey, entityDescriptor, createVolumesParams.Volumes.First().NodeId, Mapper.Map<DtoCreateVolumesParams>(createVolumesParams));
        }

        public AsyncOperationResult DeleteVolume(DeleteVolumeParams deleteVolumeParams)
        {
            // Fetches each distinct node's volume list once, then keeps the volumes whose id and
            // node both match a requested entry. The query is deferred, so every enumeration below
            // repeats the GetStorageVolumes calls.
            var deleteVolumes = deleteVolumeParams.Volumes.Select(n => n.NodeId).Distinct().SelectMany(x => GetStorageVolumes(x))
                .Where(v => deleteVolumeParams.Volumes.Any(x => x.VolumeId == v.Id && x.NodeId == v.NodeId));

            var volumesNames = string.Join(", ", deleteVolumes.Select(x => x.VolumeName));

            var model = VSAManagmentRestProvider._componentsModelMapper.Map<DtoDeleteVolumeParams>(deleteVolumeParams);
            // Fills in each DTO entry's name from the matching fetched volume, leaving it null
            // when no volume matches.
            model.Volumes.ForEach(x => x.VolumeName = deleteVolumes?.FirstOrDefault(v => x.VolumeId == v.Id && x.NodeId == v.NodeId)?.VolumeName);

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = string.Join(",", deleteVolumeParams.Volumes.Select(n => n.NodeId)),
                EntityTypeInfo = VSACommandEntityType.StorageVolume,
                EntityName = volumesNames
            };

            // Unlike CreateVolumes, this tests for more than one, so an empty list still gets the
            // singular key.
            var commandKey = model.Volumes.Count > 1 ? "DELETE_STORAGE_VOLUMES" : "DELETE_STORAGE_VOLUME";
            // No node id is passed here, because the volumes in the model may span several nodes.
            return ExecuteReferencedTaskCommand("DeleteStorageVolume", commandKey, entityDescriptor, model);
        }

        public AsyncOperationResult EditVolume(string nodeId, EditVolumeParams editVolumeParams)
        {
            // When the volume isn't found, its id stands in as the descriptor's name.
            var volume = GetStorageVolumes(nodeId)?.FirstOrDefault(p => p.Id == editVolumeParams.VolumeId);

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = nodeId,
                EntityTypeInfo = VSACommandEntityType.StorageVolume,
                EntityName = volume?.VolumeName ?? editVolumeParams.VolumeId
            };

            return ExecuteReferencedTaskCommand("EditStorageVolume", "EDIT_STORAGE_VOLUME", entityDescriptor, nodeId, Mapper.Map<DtoEditVolumeParams>(editVolumeParams));
        }

        public AsyncOperationResult AssignUserToVolume(
            string nodeId,
            AssignUserToVolumeParams assignUserToVolumeParams)
        {

            // The volume's name comes from the node's current volume list, falling back to the
            // given VolumeId.
            var entityName = GetStorageVolumes(nodeId)?.FirstOrDefault(p => p.Id == assignUserToVolumeParams.VolumeId)?.VolumeName ?? assignUserToVolumeParams.VolumeId;

            var entityDescriptor = new VSACommandMetadata.EntityDescriptor
            {
                EntityId = nodeId,
                EntityTypeInfo = VSACommandEntityType.StorageVolume,
                EntityName = entityName
            };

            return ExecuteReferencedTaskCommand("AssignUserToStorageVolume", "ASSIGN_USER_TO_STORAGE_VOLUME", entityDescriptor, nodeId, Mapper.Map<DtoAssignUserToVolumeParams>(assignUserToVolumeParams));
        }

        public VolumesInfoModel GetVolumesInfo(GetVolumesInfoModel getVolumeInfoModel)
        {
            try
            {
                var dtoResult = ExecuteGetCommand<DtoVolumesInfo>("GetVolumesInfo",
                    Mapper.Map<DtoGetVolumesInfo>(getVolumeInfoModel));
                return Mapper.Map<VolumesInfoModel>(dtoResult);
            }
            catch (LanroLia.Common.Command.CommandResultExecutionException ex)
            {
                // Only a DtoStatus with InvalidArgument becomes an ArgumentException, with its
                // message and ExceptionValue as the inner exception.
                if (ex.ResultValue is DtoStatus dtoStatus)
                {
                    if (dtoStatus.EStatus == EStatus.InvalidArgument)
                    {
                        throw new System.ArgumentException(dtoStatus.Message, dtoStatus.ExceptionValue);
                    }
                }
                // Any other failure is rethrown with its original stack trace.
                throw;
            }
        }
    }
}
