/*
 * Declares the contracts of role based access control. There is a read side for users, groups and
 * linked roles, and a context that carries one user's group and role changes. The full provider
 * adds registration, group editing and a permission change event to the read side and
 * authorization.
 */
using System;
using System.Collections.Generic;
using LanroLia.Core.Common.Authorization;
using RoleBasedAccessControlProvider.Models;
using UserManagement.DTO;

namespace RoleBasedAccessControlProvider.Interfaces
{
    /// <summary>
    /// Carries one user's changes in a single object for ChangeUserRoles: groups as strings and
    /// roles as RoleType, each with separate include and exclude lists.
    /// </summary>
    public interface IUserAccessEditContext
    {
        IUserIdentity User { get; }
        IEnumerable<string> GroupsToInclude { get; }
        IEnumerable<string> GroupsToExclude { get; }
        IEnumerable<RoleType> RolesToInclude { get; }
        IEnumerable<RoleType> RolesToExclude { get; }
    }

    public interface IUserAccessControlDataProvider
    {
        IEnumerable<User> GetUsers();

        /// <summary>
        /// Throws NullReferenceException when the user is not registered.
        /// </summary>
        User GetUser(IUserIdentity user);

        IEnumerable<IAccessGroup> GetGroups();

        IEnumerable<IAccessGroup> GetUserGroups(IUserIdentity user);

        IEnumerable<AccessRole> GetUserRolesLinkedToUser(IUserIdentity user);
    }

    /// <summary>
    /// Role based access control: registered users of the account systems, their groups and roles,
    /// and the authorization of commands by the permissions of those roles.
    /// </summary>
    public interface IRBACProvider : IUserAccessControlDataProvider, IAuthorizationProvider
    {
        event Action<PermissionsChangeEventArgs> PermissionsChanged;

        void RegisterUser(string userName, string originSystem, IEnumerable<RoleType> roles, IEnumerable<string> groupsIds,
            bool isEditable, AccessModifiersType modifiersType);

        /// <summary>
        /// Takes the user's full role collection, unlike ChangeUserRoles, which takes changes to
        /// add and remove.
        /// </summary>
        void UpdateUserProperties(IUserIdentity user, IEnumerable<RoleType> roles, bool isEditable, AccessModifiersType modifiersType);

        void UnregisterUser(IUserIdentity user);

        void ChangeUserRoles(IUserAccessEditContext editContext);

        IAccessGroup CreateGroup(string name, string description, IEnumerable<RoleType> roles, bool isEditable);

        /// <summary>
        /// Roles change here through include and exclude lists, while CreateGroup takes the whole
        /// role list.
        /// </summary>
        void EditGroup(string groupId, string name, string description, IEnumerable<RoleType> rolesToInclude, IEnumerable<RoleType> rolesToExclude);

        void RemoveGroup(string groupId);

        IEnumerable<AccessRole> GetRoles();

        IEnumerable<Permissions> GetPermissions();
    }
}
