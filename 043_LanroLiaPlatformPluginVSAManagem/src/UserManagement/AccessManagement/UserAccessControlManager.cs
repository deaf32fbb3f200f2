using System;
using System.Collections.Generic;
using System.Linq;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Interfaces;
using RoleBasedAccessControlProvider.Models;
using UserManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement
{
    /// <summary>
    /// The plugin's access control over the RBAC provider that UserManagementBuilder creates; plugin
    /// role types are the provider's role types of the same name and number.
    /// </summary>
    internal class UserAccessControlManager : IUserAccessControlManager
    {
        private readonly IRBACProvider _provider;

        public UserAccessControlManager(IRBACProvider provider)
        {
            _provider = provider;
        }

        /// <summary>
        /// Handlers attach to the provider itself. They live as long as the provider and are
        /// removed only with the same delegate.
        /// </summary>
        public event Action<PermissionsChangeEventArgs> PermissionsChanged
        {
            add => _provider.PermissionsChanged += value;
            remove => _provider.PermissionsChanged -= value;
        }

        /// <summary>
        /// Maps by number, not by name: a DtoRoleType of value 2 becomes RoleType 2. A null list
        /// gives no roles, and ToList converts once.
        /// </summary>
        private static IEnumerable<RoleType> ToRoles(IEnumerable<DtoRoleType> roles)
            => (roles ?? Enumerable.Empty<DtoRoleType>()).Select(r => (RoleType)(int)r).ToList();

        /// <summary>
        /// Null roleNames registers the user with no roles.
        /// </summary>
        public void RegisterUser(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, IEnumerable<string> groupsIds,
            bool isEditable, AccessModifiersType modifiersType)
            => _provider.RegisterUser(userName, originSystem, ToRoles(roleNames), groupsIds, isEditable, modifiersType);

        public void UpdateUserProperties(IUserIdentity user, IEnumerable<DtoRoleType> roleNames, bool isEditable, AccessModifiersType modifiersType)
            => _provider.UpdateUserProperties(user, ToRoles(roleNames), isEditable, modifiersType);

        /// <summary>
        /// Always editable and with no access modifiers.
        /// </summary>
        public void RegisterEditableRegularUser(string userName, string originSystem, IEnumerable<DtoRoleType> roleNames, IEnumerable<string> groupsIds)
            => RegisterUser(userName, originSystem, roleNames, groupsIds, true, AccessModifiersType.None);

        public void UnregisterUser(IUserIdentity user) => _provider.UnregisterUser(user);

        public void ChangeUserRoles(IUserAccessEditContext editContext) => _provider.ChangeUserRoles(editContext);

        public void CreateEditableGroup(DtoGroupCreationContext creationContext) => CreateGroup(creationContext, true);

        /// <summary>
        /// RolesToInclude goes through the same numeric mapping as user roles.
        /// </summary>
        public void CreateGroup(DtoGroupCreationContext creationContext, bool isEditable)
            => _provider.CreateGroup(creationContext.GroupName, creationContext.Description, ToRoles(creationContext.RolesToInclude), isEditable);

        /// <summary>
        /// Unlike CreateGroup, the roles pass to the provider as they are, with no mapping.
        /// </summary>
        public void EditGroup(GroupEditContext editContext)
            => _provider.EditGroup(editContext.GroupId, editContext.GroupName, editContext.Description, editContext.RolesToInclude, editContext.RolesToExclude);

        public void RemoveGroup(string groupId) => _provider.RemoveGroup(groupId);

        public IEnumerable<AccessRole> GetRoles() => _provider.GetRoles();

        public IEnumerable<Permissions> GetPermissions() => _provider.GetPermissions();

        public IEnumerable<RoleBasedAccessControlProvider.Models.User> GetUsers() => _provider.GetUsers();

        public RoleBasedAccessControlProvider.Models.User GetUser(IUserIdentity user) => _provider.GetUser(user);

        public IEnumerable<IAccessGroup> GetGroups() => _provider.GetGroups();

        public IEnumerable<IAccessGroup> GetUserGroups(IUserIdentity user) => _provider.GetUserGroups(user);

        public IEnumerable<AccessRole> GetUserRolesLinkedToUser(IUserIdentity user) => _provider.GetUserRolesLinkedToUser(user);
    }
}
