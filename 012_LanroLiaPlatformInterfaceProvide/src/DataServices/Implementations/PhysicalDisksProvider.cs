/*
 * Runs disk operations on storage nodes. Listing disks is a direct get command. Rescan, wipe and
 * delete are sent as referenced task commands, each with an entity descriptor that labels the
 * affected nodes or disks. Node names for rescans come from the node list fetched through the
 * injected node provider.
 */
using LanroLia.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Interfaces.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Common;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.VSAManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models;
using LanroLia.Utils;
using DtoWipeDisksParams = LanroLia.Storage.Management.DTO.DtoWipeDisksParams;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.Implementations
{
	class PhysicalDisksProvider : DataServiceAdapterBase, IPhysicalDisksProvider
	{
		
		#region Initialization

		#region Constructors

		public PhysicalDisksProvider(SessionContext sessionContext, IPluginServiceProvider pluginServiceProvider,
			IStorageNodesServiceProvider nodesServiceProvider)
			: base(sessionContext, pluginServiceProvider)
		{
			_nodesServiceProvider = nodesServiceProvider;
		}

		#endregion


		private IStorageNodesServiceProvider _nodesServiceProvider;

		#endregion


		#region Public methods

		public IEnumerable<PhysicalDisk> GetPhysicalDisks(string nodeId)
		{
			// If the reply or its Items is null, the method returns an empty sequence.
			var disks = ExecuteGetCommand<DtoList<DtoPhysicalDisk>>("GetPhysicalDisks", nodeId)?.Items;
			return disks != null ? Mapper.MapItems<PhysicalDisk>(disks) : Enumerable.Empty<PhysicalDisk>();
		}

		public AsyncOperationResult RescanPhysicalDisks(IEnumerable<string> nodesIds)
		{
			var nodes = GetStorageNodes();
			// An id with no matching node adds no name, so the names can be fewer than the ids:
			// ids a and b, with only a known as n1, give an EntityId built from both and an
			// EntityName of n1 alone.
			var nodesNames = nodes.Where(a => nodesIds.Any(nodeId => a.Id.Equals(nodeId))).Select(x => x.NodeName);

			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityId = StringUtil.JoinFilter(", ", nodesIds),
				EntityTypeInfo = VSACommandEntityType.Appliance,
				EntityName = StringUtil.JoinFilter(", ", nodesNames)
			};

			// The raw id sequence is the command payload and is not mapped to a DTO.
			return ExecuteReferencedTaskCommand("RescanPhysicalDisks", "RESCAN_PHYSICAL_DISKS", entityDescriptor, nodesIds);
		}

		public AsyncOperationResult WipeDisks(WipeDisksParams wipeDisksParams)
		{
			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityId = StringUtil.JoinFilter(", ", wipeDisksParams.Disks.Select(p => p.NodeId)),
				EntityTypeInfo = VSACommandEntityType.Disk,
				EntityName = StringUtil.JoinFilter(", ", wipeDisksParams.Disks.Select(p => p.DiskName))
			};

			return ExecuteReferencedTaskCommand("WipeDisks", "WIPE_DISKS", entityDescriptor,
			                            Mapper.Map<DtoWipeDisksParams>(wipeDisksParams));
		}

		public AsyncOperationResult DeleteDisks(DeleteDiskParams deleteDiskParams)
		{
			var entityDescriptor = new VSACommandMetadata.EntityDescriptor
			{
				EntityId = StringUtil.JoinFilter(", ", deleteDiskParams.Disks.Select(p => p.NodeId)),
				EntityTypeInfo = VSACommandEntityType.Disk,
				EntityName = StringUtil.JoinFilter(", ", deleteDiskParams.Disks.Select(p => p.DiskName))
			};

			var count = deleteDiskParams.Disks.Count();
			// More than one disk takes the plural title; one disk, or an empty list, takes
			// DELETE_DISK.
			var commandTitle = count > 1 ? "DELETE_DISKS" : "DELETE_DISK";
			
			return ExecuteReferencedTaskCommand("DeleteDisks", commandTitle, entityDescriptor,
			                            Mapper.Map<DtoDeleteDisksParams>(deleteDiskParams));
		}
		#endregion

		#region Internal Methods
		private IEnumerable<StorageNode> GetStorageNodes()
		{
			// Uses the same arguments as the local-node lookup in LogServiceProvider.
			return _nodesServiceProvider.GetStorageNodes(string.Empty, false, false, false);
		}

		#endregion
	}
}
