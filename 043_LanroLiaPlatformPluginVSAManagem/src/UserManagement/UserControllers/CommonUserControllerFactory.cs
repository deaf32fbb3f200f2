/*
 * Builds the CommonUserController that fronts user management for the whole set of storage
 * appliances. It combines the injected local node controller with one RemoteUserController for
 * each other appliance known to the storage manager. The mapper is built once in the constructor
 * and shared by every remote controller this factory creates, and the partner clients cache is
 * passed through to them.
 */
using AutoMapper;
using Microsoft.Extensions.Logging.Abstractions;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.Storage.Management;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Storage.Management.Storage.Services.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserControllers
{
	internal class CommonUserControllerFactory : IUserControllerFactory
	{
		private readonly INodeUserController _localUserController;
		private readonly IStorageManager _storageManager;
		private readonly IPartnerClientsCache _partnerClientsCache;
		private readonly IModelsMapper _remoteUserMapper;
		public CommonUserControllerFactory(INodeUserController localUserController, IStorageManager storageManager, IPartnerClientsCache partnerClientsCache)
		{
			_localUserController = localUserController;
			_storageManager = storageManager;
			_partnerClientsCache = partnerClientsCache;
			// The AutoMapper configuration adds RemoteUserModelsMapper. AllowNullCollections makes
			// null source collections map to null instead of empty collections.
			_remoteUserMapper = new ComponentsModelMapper().BindAllModelMappers().
													 BindAutoMappers(new MapperConfiguration(cfg =>
													 {
														 cfg.AddProfile(new RemoteUserModelsMapper());
														 cfg.AllowNullCollections = true;
													 }));
		}



		/// <summary>
		/// Each call builds a fresh set of remote controllers from the appliances present at that
		/// moment.
		/// </summary>
		public IUserController Create()
		{
			// This ID becomes the fallback for empty node IDs, so the local controller's NodeId
			// must match it.
			string localNodeId = _storageManager.LocalStorageAppliance.Id;

			// The local controller is placed first, ahead of all remote ones.
			var result = new List<INodeUserController>() { _localUserController };

			// Appliances are matched against the local ID to leave out the local node. Select is
			// lazy, and the remote controllers are created when AddRange enumerates it.
			var collaboratingNodeControllers = _storageManager.StorageAppliances.Values.
				Where(p => p.Id != localNodeId).ToList().
				Select(CreateRemoteUserController);

			result.AddRange(collaboratingNodeControllers);


			return new CommonUserController(result, localNodeId);
		}

		private INodeUserController CreateRemoteUserController(IStorageAppliance remoteNode)
		{
			return new RemoteUserController(_partnerClientsCache, remoteNode, _remoteUserMapper);
		}
	}
}
