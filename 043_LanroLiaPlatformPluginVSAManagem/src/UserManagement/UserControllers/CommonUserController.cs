/*
 * Routes user, role, group and permission operations to a per-node controller picked by node ID,
 * so one IUserController front serves the local node and its partner nodes. Each public method
 * takes a node ID from its argument and passes a lambda to one of four ExecuteCommand helpers.
 * Those helpers use the local node when the ID is null or empty and throw when no controller is
 * registered for it. Group, role-list, permission and registration calls always pass an empty ID,
 * so they run on the local node. Listing users or access data without a node ID instead queries
 * every registered controller through PartnerNodeDataMixerAsync.
 */
using NLog;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Models;
using LanroLia.Common.Command;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.Storage.Management.Storage;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserControllers
{
	internal class CommonUserController : IUserController
	{
		/// <summary>
		/// Keyed by each controller's own NodeId, compared with the default ordinal, case-sensitive
		/// string comparer.
		/// </summary>
		private readonly IReadOnlyDictionary<string, INodeUserController> _userControllers;
		/// <summary>
		/// Used when a caller passes a null or empty node ID. It must equal the NodeId of one
		/// supplied controller, or every local-only call throws "not found".
		/// </summary>
		private readonly string _localNodeId;
		private ILogger _logger = PlatformLogManager.GetDefaultLogger();


		public CommonUserController(IEnumerable<INodeUserController> userControllers, string localNodeId)
		{
			// ToDictionary throws if two controllers share a NodeId or one has a null NodeId, so
			// the controller list must have unique IDs.
			_userControllers = userControllers.ToDictionary(p => p.NodeId);
			_localNodeId = localNodeId;
		}

		public Task<DtoUserNodeIdentity> CreateUserAsync(DtoUserCreationContext creationContext, ICommandContext commandContext)
		{
			return ExecuteCommandAsync(creationContext.NodeId,
				p => p.CreateUserAsync(creationContext, commandContext));
		}

		public Task<DtoUserNodeIdentity> CreatePrivilegedUserAsync(DtoPrivilegedUserCreationContext creationContext, ICommandContext commandContext)
		{
			return ExecuteCommandAsync(creationContext.AccountCreationContext.NodeId,
				p => p.CreatePrivilegedUserAsync(creationContext, commandContext));
		}

		public async Task RemoveUsersAsync(IEnumerable<DtoUserNodeIdentity> users, ICommandContext commandContext)
		{
			// Batches users per node. For example, users on A, B, A become two calls: A with two
			// users, then B with one. Groups come out in order of each node's first appearance.
			var usersGroupsByNode = users.GroupBy(p => p.NodeId);

			// Nodes are handled one after another. An unknown node stops the loop with an
			// exception, and removals already done on earlier nodes stay done. An empty input
			// makes no calls.
			foreach (var usersOnSameNode in usersGroupsByNode)
			{
				string nodeId = usersOnSameNode.Key;

				await ExecuteCommandAsync(nodeId,
				p => p.RemoveUsersAsync(usersOnSameNode, commandContext));
			}
		}

		public Task EditUserAsync(DtoUserEditContext editContext, ICommandContext commandContext)
		{
			return ExecuteCommandAsync(editContext.UserIdentity.NodeId,
				p => p.EditUserAsync(editContext, commandContext));
		}
		public Task EditPrivilegedUserAsync(DtoPrivilegedUserEditContext editContext, ICommandContext commandContext)
		{
			return ExecuteCommandAsync(editContext.UserIdentity.NodeId,
				p => p.EditPrivilegedUserAsync(editContext, commandContext));
		}

		public Task<IEnumerable<DtoUserNode>> GetUsersAsync(string nodeId, ICommandContext commandContext)
		{
			// Here a null or empty ID means "all nodes", unlike the ExecuteCommand helpers, where
			// it means the local node.
			if (string.IsNullOrEmpty(nodeId))
			{
				return GetUsersFromAllNodesAsync(commandContext);
			}
			else
			{
				return GetUsersFromNode(nodeId, commandContext);
			}
		}

		public Task<DtoUserAccessData> GetUserAccessDataAsync(DtoUserNodeIdentity userIdentity, ICommandContext commandContext)
		{
			return ExecuteCommandAsync(userIdentity.NodeId, 
				p => p.GetUserAccessDataAsync(userIdentity, commandContext));
		}

		public Task<IEnumerable<DtoUserAccessData>> GetUsersAccessDataAsync(string nodeId, ICommandContext commandContext)
		{
			if (string.IsNullOrEmpty(nodeId))
			{
				return GetUsersAccessDataFromAllNodes(commandContext);
			}
			else
			{
				return GetUsersAccessDataFromNode(nodeId, commandContext);
			}
		}

		/// <summary>
		/// Passing an empty ID sends this and the other group, role, permission and registration
		/// calls below to the local node's controller.
		/// </summary>
		public IEnumerable<IAccessGroup> GetGroups()
		{
			return ExecuteCommand(string.Empty,
				p => p.GetGroups());
		}


		public void RegisterUser(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, IEnumerable<string> groupsIds)
		{
			ExecuteCommand(string.Empty,
				p => p.RegisterUser(userName, originSystem, roleNames, groupsIds));
		}

		public Task ChangeUserRolesAsync(DtoUserAccessEditContext editContext, ICommandContext commandContext)
		{
			return ExecuteCommandAsync(editContext.User.NodeId,
				p => p.ChangeUserRolesAsync(editContext, commandContext));
		}

		public Task<IEnumerable<AccessRole>> GetRolesAsync(ICommandContext commandContext)
		{
			return ExecuteCommandAsync(string.Empty, p=>p.GetRolesAsync(commandContext));
		}

		public IEnumerable<Permissions> GetPermissions()
		{
			return ExecuteCommand(string.Empty,
				p => p.GetPermissions());
		}

		public Task<bool> UserContainsAnyRole(DtoUserNodeIdentity user, IEnumerable<RoleType> roles)
		{
			return ExecuteCommandAsync(user.NodeId,
				p => p.UserContainsAnyRole(user, roles));
		}

		public void CreateGroup(DtoGroupCreationContext creationContext, ICommandContext commandContext)
		{
			ExecuteCommand(string.Empty,
				p => p.CreateGroup(creationContext, commandContext));
		}

		public void EditGroup(GroupEditContext editContext, ICommandContext commandContext)
		{
			ExecuteCommand(string.Empty,
				p => p.EditGroup(editContext, commandContext));
		}

		public void RemoveGroups(IEnumerable<DtoGroupIdentity> groups, ICommandContext commandContext)
		{
			ExecuteCommand(string.Empty,
				p => p.RemoveGroups(groups, commandContext));
		}

		/// <summary>
		/// Resolves the node ID to a controller and runs the delegate on it synchronously,
		/// returning its result.
		/// </summary>
		private T ExecuteCommand<T>(string nodeId, System.Func<IUserController, T> commandDelegate)
		{
			// For example, null or "" becomes _localNodeId, and "B" stays "B".
			string usedNodeId = string.IsNullOrEmpty(nodeId) ? _localNodeId : nodeId;
			if (_userControllers.TryGetValue(usedNodeId, out INodeUserController userController))
			{
				return commandDelegate.Invoke(userController);
			}
			else
			{
				// The message shows the resolved ID, so a failed local lookup reports _localNodeId
				// rather than an empty string.
				throw new System.Exception($"Node with ID '{usedNodeId}' was not found.");
			}

		}

		/// <summary>
		/// Because this method is async, an unknown node does not throw at the call site. The
		/// exception is stored in the returned task and surfaces when the caller awaits it. The
		/// synchronous overloads throw immediately.
		/// </summary>
		private async Task<T> ExecuteCommandAsync<T>(string nodeId, System.Func<IUserController, Task<T>> commandDelegateAsync)
		{
			string usedNodeId = string.IsNullOrEmpty(nodeId) ? _localNodeId : nodeId;
			if (_userControllers.TryGetValue(usedNodeId, out INodeUserController userController))
			{
				return await commandDelegateAsync.Invoke(userController);
			}
			else
			{
				throw new System.Exception($"Node with ID '{usedNodeId}' was not found.");
			}
		}

		/// <summary>
		/// Overload for commands with no result, with the same lookup and synchronous throw.
		/// </summary>
		private void ExecuteCommand(string nodeId, System.Action<IUserController> commandDelegate)
		{
			string usedNodeId = string.IsNullOrEmpty(nodeId) ? _localNodeId : nodeId;
			if (_userControllers.TryGetValue(usedNodeId, out INodeUserController userController))
			{
				commandDelegate.Invoke(userController);
			}
			else
			{
				throw new System.Exception($"Node with ID '{usedNodeId}' was not found.");
			}

		}

		/// <summary>
		/// Overload for awaited commands with no result. Faults from the node controller reach the
		/// caller through the returned task.
		/// </summary>
		private async Task ExecuteCommandAsync(string nodeId, System.Func<IUserController, Task> commandDelegate)
		{
			string usedNodeId = string.IsNullOrEmpty(nodeId) ? _localNodeId : nodeId;
			if (_userControllers.TryGetValue(usedNodeId, out INodeUserController userController))
			{
				await commandDelegate.Invoke(userController);
			}
			else
			{
				throw new System.Exception($"Node with ID '{usedNodeId}' was not found.");
			}
		}


		private Task<IEnumerable<DtoUserNode>> GetUsersFromAllNodesAsync(ICommandContext commandContext)
		{
			_logger.Trace("Get users from all nodes.");
			// Each controller is asked for users of its own NodeId, so the local controller
			// answers for the local node and each remote controller for its own node.
			var mixer = new PartnerNodeDataMixerAsync<DtoUserNode, INodeUserController>(userController => userController.GetUsersAsync(userController.NodeId, commandContext));
			// Every registered controller, the local one included, is handed to the mixer.
			return mixer.MixDataAsync(_userControllers.Values);
		}

		private Task<IEnumerable<DtoUserNode>> GetUsersFromNode(string nodeId, ICommandContext commandContext)
		{
			_logger.Trace($"Get users from node with ID '{nodeId}'.");
			// The same nodeId both selects the controller and is passed on to it, so a null or
			// empty value never reaches this path.
			return ExecuteCommandAsync(nodeId, p => p.GetUsersAsync(nodeId, commandContext));
		}

		private Task<IEnumerable<DtoUserAccessData>> GetUsersAccessDataFromAllNodes(ICommandContext commandContext)
		{
			_logger.Trace("Get users access from all nodes.");
			// Same per-controller pattern as the user listing, applied to access data.
			var mixer = new PartnerNodeDataMixerAsync<DtoUserAccessData, INodeUserController>(userController => userController.GetUsersAccessDataAsync(userController.NodeId, commandContext));
			return mixer.MixDataAsync(_userControllers.Values);
		}

		private Task<IEnumerable<DtoUserAccessData>> GetUsersAccessDataFromNode(string nodeId, ICommandContext commandContext)
		{
			_logger.Trace($"Get users access from node with ID '{nodeId}'.");
			return ExecuteCommandAsync(nodeId, p => p.GetUsersAccessDataAsync(nodeId, commandContext));
		}

        public Task AssignUserToVolumeAsync(DtoAssignUserToVolumeParams dtoAssignUserToVolumeParams, ICommandContext cmdContext)
        {
            // Routed by the node ID carried in the parameter object; a null or empty ID targets
            // the local node.
            return ExecuteCommandAsync(dtoAssignUserToVolumeParams.NodeId, p => p.AssignUserToVolumeAsync(dtoAssignUserToVolumeParams, cmdContext));
        }
    }
}
