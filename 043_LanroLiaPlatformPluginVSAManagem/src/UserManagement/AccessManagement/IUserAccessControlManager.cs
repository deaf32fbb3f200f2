/*
 * Declares how users are registered, updated and unregistered, and how groups are created, edited
 * and removed. It extends IUserAccessControlDataProvider, so the same object also serves access
 * data. Registration identifies a new user by name and origin system, together with role types and
 * group ids. Later operations address the user through an IUserIdentity or an edit context.
 * Callers that react to permission changes subscribe to PermissionsChanged.
 */
using System;
using System.Collections.Generic;
using AccessControlProvider;
using AccountProvider;
using RoleBasedAccessControlProvider.Interfaces;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Models;
using UserManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement
{
    /// <summary>
    /// Allow manage users
    /// </summary>
    internal interface IUserAccessControlManager : IUserAccessControlDataProvider
    {
        event Action<PermissionsChangeEventArgs> PermissionsChanged; 

        /// <summary>
        /// UpdateUserProperties takes the same roles, isEditable and modifiersType for an existing
        /// IUserIdentity, so these values can be revised after registration.
        /// </summary>
        void RegisterUser(string userName,
            string originSystem,
            IEnumerable<DtoRoleType> roleNames,
            IEnumerable<string> groupsIds,
            bool isEditable, 
            AccessModifiersType modifiersType);

        void UpdateUserProperties(IUserIdentity user,
            IEnumerable<DtoRoleType> roleNames,
            bool isEditable, 
            AccessModifiersType modifiersType);
        void RegisterEditableRegularUser(string userName,
            string originSystem,
            IEnumerable<DtoRoleType> roleNames,
            IEnumerable<string> groupsIds);

        /// <summary>
        /// Unlike registration, which names the user by string, removal takes the IUserIdentity and
        /// role changes take an IUserAccessEditContext.
        /// </summary>
        void UnregisterUser(IUserIdentity user);
        void ChangeUserRoles(IUserAccessEditContext editContext);
        void CreateEditableGroup(DtoGroupCreationContext creationContext);

        void CreateGroup(DtoGroupCreationContext creationContext, bool isEditable);
        void EditGroup(GroupEditContext editContext);
        /// <summary>
        /// Groups are removed by string id alone, while edits go through a GroupEditContext and
        /// creation through a DtoGroupCreationContext.
        /// </summary>
        void RemoveGroup(string groupId);

        /// <summary>
        /// GetRoles and GetPermissions take no arguments and return whole collections rather than
        /// data for one user.
        /// </summary>
        IEnumerable<AccessRole> GetRoles();
        IEnumerable<Permissions> GetPermissions();
    }
}
