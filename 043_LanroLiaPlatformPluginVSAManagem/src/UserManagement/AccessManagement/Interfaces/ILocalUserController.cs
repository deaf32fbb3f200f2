/*
 * Extends the node-scoped user controller with events for users being added, changed or removed,
 * and for changes to their permissions. Each event hands subscribers a typed argument object;
 * UserChanged carries UserChangedArgs specialised to IUserIdentity.
 */
using AccountProvider.Models;
using RoleBasedAccessControlProvider;
using LanroLia.Common.Command;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation;
using System;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserEnvironmentManagement;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.Interfaces
{
    /// <summary>
    /// Represents user controller for local node
    /// </summary>
    internal interface ILocalUserController : INodeUserController
    {
        event Action<UserAddedEventArgs> UserAdded;
        event Action<UserChangedArgs<IUserIdentity>> UserChanged;
        /// <summary>
        /// Uses the same PermissionsChangeEventArgs type as
        /// IUserAccessControlManager.PermissionsChanged, so one handler method can subscribe to
        /// both.
        /// </summary>
        event Action<PermissionsChangeEventArgs> PermissionsChanged;
        event Action<UserRemovedEventArgs> UserRemoved;
    }
}
