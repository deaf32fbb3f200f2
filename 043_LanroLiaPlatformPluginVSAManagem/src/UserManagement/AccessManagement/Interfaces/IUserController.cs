/*
 * Declares user, group, role and permission operations for callers. Most are asynchronous and take
 * an ICommandContext for the call. Users are addressed by DtoUserNodeIdentity, and listings by a
 * string node id. GetGroups, GetPermissions and RegisterUser are synchronous and take no command
 * context. Group creation, editing and removal are also synchronous but do take a command context.
 */
using RoleBasedAccessControlProvider.Models;
using RoleBasedAccessControlProvider;
using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.Storage;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserEnvironmentManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces
{
    /// <summary>
    /// Represent actions on users for different use cases
    /// </summary>
    internal interface IUserController
    {
        /// <summary>
        /// Ordinary and privileged creation take different context types, but both return the new
        /// user's DtoUserNodeIdentity, the type that GetUserAccessDataAsync and RemoveUsersAsync
        /// accept.
        /// </summary>
        Task<DtoUserNodeIdentity> CreateUserAsync(DtoUserCreationContext creationContext, ICommandContext commandContext);
        Task<DtoUserNodeIdentity> CreatePrivilegedUserAsync(DtoPrivilegedUserCreationContext creationContext, ICommandContext commandContext);
        /// <summary>
        /// Takes a batch of identities; groups are likewise removed in a batch through
        /// RemoveGroups.
        /// </summary>
        Task RemoveUsersAsync(IEnumerable<DtoUserNodeIdentity> users, ICommandContext commandContext);
        Task EditUserAsync(DtoUserEditContext editContext, ICommandContext commandContext);
        Task EditPrivilegedUserAsync(DtoPrivilegedUserEditContext editContext, ICommandContext commandContext);
        /// <summary>
        /// GetUsersAsync and GetUsersAccessDataAsync list by node id, while GetUserAccessDataAsync
        /// fetches a single user's data by identity.
        /// </summary>
        Task<IEnumerable<DtoUserNode>> GetUsersAsync(string nodeId, ICommandContext commandContext);
        Task<DtoUserAccessData> GetUserAccessDataAsync(DtoUserNodeIdentity userIdentity, ICommandContext commandContext);

        Task<IEnumerable<DtoUserAccessData>> GetUsersAccessDataAsync(string nodeId, ICommandContext commandContext);
        IEnumerable<IAccessGroup> GetGroups();

        /// <summary>
        /// Registers existing user
        /// </summary>
        void RegisterUser(string userName,
            string originSystem,
            IEnumerable<DtoRoleType> roleNames,
            IEnumerable<string> groupsIds);

        /// <summary>
        /// Role changes have their own DtoUserAccessEditContext, separate from the contexts used by
        /// EditUserAsync and EditPrivilegedUserAsync.
        /// </summary>
        Task ChangeUserRolesAsync(DtoUserAccessEditContext editContext, ICommandContext commandContext);
        Task AssignUserToVolumeAsync(DtoAssignUserToVolumeParams dtoAssignUserToVolumeParams, ICommandContext cmdContext);

        /// <summary>
        /// Roles are fetched asynchronously with a command context, whereas permissions come from
        /// the synchronous GetPermissions.
        /// </summary>
        Task<IEnumerable<AccessRole>> GetRolesAsync(ICommandContext commandContext);

        /// <summary>
        /// Retrieves permissions
        /// </summary>
        /// <returns><see cref="Permissions"/> collection</returns>
        IEnumerable<Permissions> GetPermissions();

        /// <summary>
        /// The only Task-returning method here without a command context; it takes RoleType values
        /// rather than the DtoRoleType used by RegisterUser.
        /// </summary>
        Task<bool> UserContainsAnyRole(DtoUserNodeIdentity user, IEnumerable<RoleType> roles);

        void CreateGroup(DtoGroupCreationContext creationContext, ICommandContext commandContext);
        void EditGroup(GroupEditContext editContext, ICommandContext commandContext);

        void RemoveGroups(IEnumerable<DtoGroupIdentity> groups, ICommandContext commandContext);


    }
}
