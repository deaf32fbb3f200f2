/*
 * Handles listing storage pools, querying pool profiles and changing pools. Reads run get commands
 * and map the DTO replies to API models. Create, edit, rebuild and delete are sent as referenced
 * task commands whose entity descriptor names the pool. Edit, rebuild and delete first call
 * GetStoragePools on the pool's node to find a display name, so each of them runs one extra get
 * command.
 */
using LanroLia.DTO;
using System.Collections.Generic;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage.Pool.Profiles;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage.Profiles;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using System.Linq;
using LanroLia.Common.Data.Model;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
	class StoragePoolsProvider : DataServiceAdapterBase, IStoragePoolsProvider
	{
		
		#region Initialization

		#region Constructors

		public StoragePoolsProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider)
			: base(sessionContext, pluginServiceProvider)
		{

		}

		#endregion


		#endregion


		#region Public methods

		public IEnumerable<StoragePool> GetStoragePools(string nodeId)
		{
			// ?.Items is null when the command returns nothing, and that null is passed to
			// MapItems as is.
			var pools = ExecuteGetCommand<DtoList<DtoStoragePool>>("GetStoragePools", nodeId)?.Items;
			return Mapper.MapItems<StoragePool>(pools);
		}

		public AsyncOperationResult CreatePools(CreationPoolsParamsModel creationPoolsParams)
		{
			// The descriptor carries only the Pool type, with no id or name.
			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityTypeInfo = VSACommandEntityType.Pool
			};

			// Exactly one pool takes the singular title; zero or several pools take CREATE_POOLS.
			var commandTitle = creationPoolsParams.Pools.Count == 1 ? "CREATE_POOL" : "CREATE_POOLS";
			
			return ExecuteReferencedTaskCommand("CreatePools", commandTitle, entityDescriptor,
			                            Mapper.Map<DtoCreationPoolsParams>(creationPoolsParams));
		}

		public AsyncOperationResult EditPool(EditingPoolParams editingPoolParams)
		{
			// EntityName comes from the matching pool's Name, and it is null when no pool matches
			// the id.
			var pool = GetStoragePools(editingPoolParams.NodeId)?.FirstOrDefault(p => p.Id == editingPoolParams.PoolId);
			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityId = editingPoolParams.PoolId,
				EntityTypeInfo = VSACommandEntityType.Pool,
				EntityName = pool?.Name
			};

			return ExecuteReferencedTaskCommand("EditPool", "EDIT_POOL", entityDescriptor,
			                            Mapper.Map<DtoEditingPoolParams>(editingPoolParams));
		}

		public AsyncOperationResult RebuildPool(RebuildPoolParams rebuildPoolParams)
		{
			var pool = GetStoragePools(rebuildPoolParams.NodeId)?.FirstOrDefault(p => p.Id == rebuildPoolParams.PoolId);
			// Here and in DeletePool the label is FriendlyName, and a missing pool gives an empty
			// string.
			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityId = rebuildPoolParams.PoolId,
				EntityTypeInfo = VSACommandEntityType.Pool,
				EntityName = pool?.FriendlyName ?? ""
			};

			// When Replace is true, the same RebuildPool command is titled REPLACE_DISK; its name
			// and payload do not change.
			var commandTitle = rebuildPoolParams.Replace ? "REPLACE_DISK" : "REBUILD_POOL";
			
			return ExecuteReferencedTaskCommand("RebuildPool", commandTitle, entityDescriptor, Mapper.Map<DtoRebuildPoolParams>(rebuildPoolParams));
		}

		public AvailabilityProfilesInfo GetPoolsProfiles(PhysicalDiskIdentity[] disks)
		{
			// Each disk identity is mapped to its DTO, and the whole mapped array is the single
			// command argument.
			var resultValue = ExecuteGetCommand<DtoAvailabilityProfilesInfo>("GetPoolsAvailableProfiles",
															Mapper.MapItems<DtoPhysicalDiskIdentity>(disks));
			return Mapper.Map<AvailabilityProfilesInfo>(resultValue);
		}

		public PoolProfile GetPoolProfileBasedAvailableConfigurations(string nodeId, string poolId)
		{
			// The node id and then the pool id are passed as the GetPoolProfile arguments.
			var resultValue = ExecuteGetCommand<DtoPoolAvailableConfiguration>("GetPoolProfile", nodeId, poolId);

			return Mapper.Map<PoolProfile>(resultValue);
		}

		public AsyncOperationResult DeletePool(DeletePoolParams deletePoolParams)
		{
			var pool = GetStoragePools(deletePoolParams.NodeId)?.FirstOrDefault(p => p.Id == deletePoolParams.PoolId);
			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityId = deletePoolParams.PoolId,
				EntityTypeInfo = VSACommandEntityType.Pool,
				EntityName = pool?.FriendlyName ?? ""
			};

			return ExecuteReferencedTaskCommand("DeletePool", "DELETE_POOL", entityDescriptor, Mapper.Map<DtoDeletePoolParams>(deletePoolParams));
		}
		#endregion
	}
}
