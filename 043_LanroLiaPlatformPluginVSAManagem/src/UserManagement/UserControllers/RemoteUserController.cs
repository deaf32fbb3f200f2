/*
 * Forwards user and role operations for one partner storage appliance to that appliance's REST
 * client. Each method maps the platform DTO into the REST model with IModelsMapper. It then asks
 * IPartnerClientsCache for this appliance's client, using the user context taken from the command
 * context, and runs the call, mostly through ExecuteWithErrorHandlingAsync with a message naming
 * the node. Replies are mapped back into DTOs, and creation replies arrive as JSON objects that
 * are unwrapped in two steps through JsonToObject. Group, permission and registration members
 * throw the NotSupportedException that NotOnPartner builds.
 */
using AccessControlProvider;
using AutoMapper;
using Microsoft.Extensions.Configuration;
using NLog;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Models;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.Storage;
using LanroLia.Core.Common.Authorization;
using LanroLia.Library.Utils;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces;
using LanroLia.Storage.Management.Helpers.CommandContext;
using LanroLia.Storage.Management.Interfaces;
using LanroLia.Platform.Plugin.VSAManagement.VSA.NetworkManagement.HA.RemoteClients;
using LanroLia.Storage.Management.Storage;
using LanroLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Threading.Tasks;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;
using Task = System.Threading.Tasks.Task;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Volumes;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserControllers
{
    using PrivilegedUserEditContext = RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.PrivilegedUserEditContext;
    using UserEditContext = RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.UserEditContext;

    /// <summary>
    /// Fields are only assigned in the constructor, so all per-call data comes from the method
    /// arguments.
    /// </summary>
    internal class RemoteUserController : INodeUserController
    {
        /// <summary>
        /// The partner client is fetched on every call instead of being kept in a field, so each
        /// request carries the user context of the command that started it.
        /// </summary>
        private readonly IPartnerClientsCache _partnerNodeClientFactory;
        private readonly IModelsMapper _mapper;
        /// <summary>
        /// Its Id is the NodeId that picks the partner client, and its Status gates
        /// GetUsersAccessDataAsync.
        /// </summary>
        private IStorageAppliance _remoteAppliance;

        private ILogger _logger = LanroLia.Common.Log.PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// This identifies the remote appliance, not a user; it is the client key and appears in
        /// the NotOnPartner message.
        /// </summary>
        public string NodeId => _remoteAppliance.Id;

        public RemoteUserController(
            IPartnerClientsCache partnerNodeClientFactoryFactory,
            IStorageAppliance remoteAppliance,
            IModelsMapper mapper
            )
        {
            _partnerNodeClientFactory = partnerNodeClientFactoryFactory;
            _remoteAppliance = remoteAppliance;
            _mapper = mapper;
        }


        #region User Management
        /// <summary>
        /// Maps the request, sends it to the partner, and returns the identity that the partner
        /// reports for the new user.
        /// </summary>
        public async Task<DtoUserNodeIdentity> CreateUserAsync(DtoUserCreationContext creationContext, ICommandContext commandContext)
        {
            var clientCreationContext = _mapper.Map<UserCreationContext>(creationContext);
            // ResultValue is cast with as, so a reply that is not a JObject becomes null here
            // instead of failing the cast.
            var serverResult = (await _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).ExecuteWithErrorHandlingAsync((c) => c.CreateUserAsync(clientCreationContext), $"Remote user creation error. [NodeId: {creationContext.NodeId}]")).ResultValue as Newtonsoft.Json.Linq.JObject;
            var taskResult = JsonToObject<TaskResult>(serverResult);
            // The task result wraps the new identity in Value. If the reply, the task result or
            // its Value is missing, the throw expression reports a creation error with the
            // requested user name. For example, a reply whose Value is a plain string gives null
            // from the as cast, so the exception is thrown.
            return JsonToObject<DtoUserNodeIdentity>(taskResult?.Value as Newtonsoft.Json.Linq.JObject) ?? throw new Exception(string.Format(Error.ERR_MSG_CREATE_USER_ERROR, creationContext.Username));
        }

        /// <summary>
        /// Uses the same two-step unwrapping as CreateUserAsync; the node id and user name come
        /// from the nested AccountCreationContext.
        /// </summary>
        public async Task<DtoUserNodeIdentity> CreatePrivilegedUserAsync(DtoPrivilegedUserCreationContext creationContext, ICommandContext commandContext)
        {
            var clientCreationContext = _mapper.Map<PrivilegedUserCreationContext>(creationContext);
            var serverResult = (await _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).ExecuteWithErrorHandlingAsync((c) => c.CreatePrivilegedUserAsync(clientCreationContext), $"Remote user creation error. [NodeId: {creationContext.AccountCreationContext.NodeId}]")).ResultValue as Newtonsoft.Json.Linq.JObject;
            var taskResult = JsonToObject<TaskResult>(serverResult);
            return JsonToObject<DtoUserNodeIdentity>(taskResult?.Value as Newtonsoft.Json.Linq.JObject) ?? throw new Exception(string.Format(Error.ERR_MSG_CREATE_USER_ERROR, creationContext.AccountCreationContext.Username));
        }

        /// <summary>
        /// The whole collection is mapped and sent in one partner request, and the returned task
        /// completes when that call does.
        /// </summary>
        public Task RemoveUsersAsync(IEnumerable<DtoUserNodeIdentity> users, ICommandContext commandContext)
        {
            var clientUsers = _mapper.MapItems<UserNodeIdentity>(users);
            return _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).ExecuteWithErrorHandlingAsync((c) => c.RemoveUsersAsync(clientUsers), "Remote users removing error..");
        }

        public Task EditUserAsync(DtoUserEditContext editContext, ICommandContext commandContext)
        {
            var clientEditContext = _mapper.Map<UserEditContext>(editContext);
            return _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).ExecuteWithErrorHandlingAsync((c) => c.EditUserAsync(clientEditContext), $"Remote user editing error. [NodeId: {editContext.UserIdentity.NodeId}]");
        }

        public Task EditPrivilegedUserAsync(DtoPrivilegedUserEditContext editContext, ICommandContext commandContext)
        {
            var clientEditContext = _mapper.Map<PrivilegedUserEditContext>(editContext);
            return _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).
                ExecuteWithErrorHandlingAsync((c) => c.EditPrivilegedUserAsync(clientEditContext), $"Remote user creation error. [NodeId: {editContext.UserIdentity.NodeId}]");
        }
        /// <summary>
        /// The client is chosen by this controller's NodeId, while the nodeId argument is the node
        /// the partner is asked about. A null reply passes null to MapItems, and each entry
        /// contributes only its User part.
        /// </summary>
        public async Task<IEnumerable<DtoUserNode>> GetUsersAsync(string nodeId, ICommandContext commandContext)
        {
            var users = await _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).GetUsersAsync(nodeId);
            return _mapper.MapItems<DtoUserNode>(users?.Select(p => p.User));
        }

        public async Task<DtoUserAccessData> GetUserAccessDataAsync(DtoUserNodeIdentity userIdentity, ICommandContext commandContext)
        {
            // Loads the node's full user list and filters it here. A match needs both Id and
            // OriginSystem to be equal, so the same Id from another origin system is not returned;
            // if several entries match, the first one wins.
            var users = await _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).GetUsersAsync(userIdentity.NodeId);
            var user = users?.FirstOrDefault(p => p.UserIdentity.Id == userIdentity.Id && p.UserIdentity.OriginSystem == userIdentity.OriginSystem);
            // Covers both a null list and a list with no match.
            if (user is null)
                return null;
            return _mapper.Map<DtoUserAccessData>(user);
        }

        public async Task<IEnumerable<DtoUserAccessData>> GetUsersAccessDataAsync(string nodeId, ICommandContext commandContext)
        {
            // This is the only method that checks the appliance status; an offline node yields an
            // empty list without contacting the partner.
            if (_remoteAppliance.Status == ApplianceStatusEnum.Offline)
            {
                _logger.Warn($"Skip loading tasks from the remote node '{_remoteAppliance.HostName}'. The node is offline. [NodeId: {_remoteAppliance.Id}]");
                return Enumerable.Empty<DtoUserAccessData>();
            }

            var users = await _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).GetUsersAsync(nodeId);
            return _mapper.MapItems<DtoUserAccessData>(users);
        }

        public Task ChangeUserRolesAsync(DtoUserAccessEditContext editContext, ICommandContext commandContext)
        {
            // Role changes reuse the privileged-user edit call: the access edit DTO is mapped into
            // a PrivilegedUserEditContext.
            var remoteEditContext = _mapper.Map<PrivilegedUserEditContext>(editContext);
            return _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).
                ExecuteWithErrorHandlingAsync((c) => c.EditPrivilegedUserAsync(remoteEditContext), $"Remote user creation error. [NodeId: {editContext.User.NodeId}]");
        }

        public Task AssignUserToVolumeAsync(DtoAssignUserToVolumeParams dtoAssignUserToVolumeParams, ICommandContext commandContext)
        {
            var assignContext = _mapper.Map<AssignUserToVolumeParams>(dtoAssignUserToVolumeParams);
            return _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).
                ExecuteWithErrorHandlingAsync((c) => c.AssignUserToVolumeAsync(assignContext), $"Assign user to volume error. [NodeId: {dtoAssignUserToVolumeParams.NodeId}]");
        }

        public async Task<IEnumerable<AccessRole>> GetRolesAsync(ICommandContext commandContext)
        {
            // Roles are requested for this appliance's own NodeId and then mapped into AccessRole
            // items.
            var roles = await _partnerNodeClientFactory.GetPartnerClientOrCreate(NodeId, commandContext.GetUserContext()).GetRolesAsync(NodeId);
            return _mapper.MapItems<AccessRole>(roles);
        }

        // Groups, permissions, role checks and access registration are kept by the local node's access
        // control: CommonUserController sends these calls to the local controller, and the partner's REST
        // API has no route for them.
        public IEnumerable<IAccessGroup> GetGroups() => throw NotOnPartner();

        public void RegisterUser(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, IEnumerable<string> groupsIds)
            => throw NotOnPartner();

        public IEnumerable<Permissions> GetPermissions() => throw NotOnPartner();

        public Task<bool> UserContainsAnyRole(DtoUserNodeIdentity user, IEnumerable<RoleType> roles) => throw NotOnPartner();

        public void CreateGroup(DtoGroupCreationContext creationContext, ICommandContext commandContext) => throw NotOnPartner();

        public void EditGroup(GroupEditContext editContext, ICommandContext commandContext) => throw NotOnPartner();

        public void RemoveGroups(IEnumerable<DtoGroupIdentity> groups, ICommandContext commandContext) => throw NotOnPartner();

        /// <summary>
        /// Returns the exception rather than throwing it, so each member above can use it in a
        /// throw expression; the message carries the partner's NodeId.
        /// </summary>
        private NotSupportedException NotOnPartner() => new NotSupportedException($"Access control is managed on the local node, not on partner node {NodeId}.");

        /// <summary>
        /// A null input returns null instead of reaching ToObject, which lets the creation methods
        /// chain two conversions and fall through to their own error. Otherwise Newtonsoft
        /// deserializes the object into T.
        /// </summary>
        private T JsonToObject<T>(Newtonsoft.Json.Linq.JObject json)
            where T : class
        {
            if (default == json)
                return default;
            return json.ToObject<T>();
        }
        #endregion
    }
}
