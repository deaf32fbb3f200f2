/*
 * Maps changes to the "superuser" permission of Linux-origin users onto sudo membership through
 * OsServices. Added permissions are processed before removed ones, all synchronously, and the
 * method returns an already completed task. An added permission with Configure or All grants sudo,
 * while an added one with any other modes removes it. A removed permission with Configure or All
 * removes sudo; otherwise it does nothing. Errors from the OS calls are logged and turned into
 * failed result values instead of being thrown.
 */
using LanroLia.Common.DTO.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using NLog;

using RoleBasedAccessControlProvider.Models;

using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Log;
using LanroLia.Utils;
using LanroLia.Utils.Linux;
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;

using UserManagement;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling.Handlers
{
    /// <summary>
    /// Has no constructor dependencies; its only state is the logger.
    /// </summary>
    internal class SuperuserPermissionsHandler : IHandler
    {
        /// <summary>
        ///     Gets the resource name for which the handling will be executed
        /// </summary>
        public const string Resource = "superuser";

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        #region - Methods -

        #region -  IHandler implementation  -

        /// <summary>
        ///     Executes permission change handling
        /// </summary>
        /// <param name="user">Target user.</param>
        /// <param name="addedPermissions">Added permissions.</param>
        /// <param name="removedPermissions">Removed permissions.</param>
        /// <param name="commandContext"> Command context</param>
        public Task HandleAsync(
            IUserIdentity user,
            IEnumerable<Permissions> addedPermissions,
            IEnumerable<Permissions> removedPermissions,
            ICommandContext commandContext)
        {
            // Compares exactly with "linux"; any other origin returns a completed task without
            // touching any permission.
            if (user.OriginSystem != "linux")
            {
                _logger.Info(
                    $"Permission handling for user '{user.Name}' will be skipped. The current handler only supports Linux users. [Origin: {user.OriginSystem}, UserId: {user.Id}]");
                return Task.CompletedTask;
            }

            _logger.Info("Superuser permissions change handling begins.");

            // Order matters when both lists hold a superuser permission. For example, added {All}
            // with removed {Configure} first grants sudo and then removes it, leaving the user
            // without sudo.
            HandleAddedPermissions(user, addedPermissions, commandContext);
            HandleRemovedPermissions(user, removedPermissions, commandContext);

            _logger.Info("Superuser permissions change handling completed.");

            return Task.CompletedTask;
        }

        #endregion -  IHandler implementation  -

        private void HandleAddedPermissions(
            IUserIdentity user,
            IEnumerable<Permissions> permissions,
            ICommandContext commandContext)
        {
            foreach (var permission in permissions)
            {
                HandleAddedPermission(user,permission, commandContext);
            }
        }

        private void HandleAddedPermission(
            IUserIdentity user,
            Permissions permission,
            ICommandContext commandContext)
        {
            var isResourceMatched = permission.ResourceName == Resource;
            if (isResourceMatched)
            {
                _logger.Info(
                    $"Handling added superuser permissions. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {StringUtil.JoinFilter(", ", permission.AccessModes)}]");

                // Example: added modes {All} grant sudo, while added modes {Read}, or an empty
                // mode list, remove sudo because Any is then false.
                var hasManageAccessMode = permission.AccessModes.Any(m => m == AccessType.Configure || m == AccessType.All);
                if (hasManageAccessMode)
                {
                    GrantSudoPrivileges(user.Name, commandContext);
                }
                else
                {
                    // Adding a superuser permission without a manage mode therefore revokes
                    // existing sudo rights rather than leaving them as they were.
                    RemoveSudoPrivileges(user.Name, commandContext);
                }

                _logger.Info(
                    $"Handling added superuser permissions completed. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {StringUtil.JoinFilter(", ", permission.AccessModes)}]");
            }
        }

        private void HandleRemovedPermissions(
            IUserIdentity user,
            IEnumerable<Permissions> permissions,
            ICommandContext commandContext)
        {
            foreach (var permission in permissions)
            {
                HandleRemovedPermission(user, permission, commandContext);
            }
        }

        private void HandleRemovedPermission(
            IUserIdentity user,
            Permissions permission,
            ICommandContext commandContext)
        {
            var isResourceMatched = permission.ResourceName == Resource;
            if (isResourceMatched)
            {
                _logger.Info(
                    $"Handling removed superuser permissions. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {StringUtil.JoinFilter(", ", permission.AccessModes)}]");

                // Removing a permission that had no manage mode leaves sudo membership unchanged.
                var hasManageAccessMode = permission.AccessModes.Any(m => m == AccessType.Configure || m == AccessType.All);
                if (hasManageAccessMode)
                {
                    RemoveSudoPrivileges(user.Name, commandContext);
                }

                _logger.Info(
                    $"Handling removed superuser permissions completed. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {StringUtil.JoinFilter(", ", permission.AccessModes)}]");
            }
        }

        #region -  SSH administrative  -

        /// <summary>
        ///     Gives rights to the sudoers file to an user which name is specified in parameter 
        /// </summary>
        /// <param name="username">User that is granted sudo privileges</param>
        /// <param name="commandContext">Command context</param>
        private DtoOperationResult GrantSudoPrivileges(string username, ICommandContext commandContext)
        {
            _logger.Info($"Grand sudo privileges for '{username}'.");
            
            // The event entry is written before the OS call, so it is recorded even if granting
            // then fails.
            Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.GrandSudoPrivileges, commandContext.Metadata, ELogEventSeverity.Info,
                                                             Info.GRAND_SUDO);
            try
            {
                // Granting and revoking go through two different OsServices calls,
                // AddUserToSudoGroup here and RemoveUserFromSudoers below.
                OsServices.AddUserToSudoGroup(username);
            }
            catch (Exception ex)
            {
                _logger.Error($"Grand sudo privileges error. Message: {ex.Message}");
                _logger.Debug($"Stack Trace: {ex.StackTrace}");

                // The failure is returned rather than thrown; the loops in this class do not read
                // the result, so the remaining permissions are still handled.
                return new DtoOperationResult( false, string.Format(Error.ERR_MSG_GRAND_SUDO_PRIVILEGES_ERROR, username), ex.Message, consoleLaunched: true, localize: true );
            }

            _logger.Info($"Grand sudo privileges for '{username}' completed.");

            return DtoOperationResult.Completed();
        }

        /// <summary>
        ///     Revokes rights to the sudoers file to an user which name is specified in parameter 
        /// </summary>
        /// <param name="username">User whose sudo privileges are revoked</param>
        /// <param name="commandContext">Command context</param>
        private DtoOperationResult RemoveSudoPrivileges(string username, ICommandContext commandContext)
        {
            _logger.Info($"Remove sudo privileges for '{username}'.");

            // The entry is recorded before the OS call, as on the grant path.
            Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.RemoveSudoPrivileges, commandContext.Metadata, ELogEventSeverity.Info,
                                                             Info.REMOVE_SUDO);
            try
            {
                OsServices.RemoveUserFromSudoers(username);
            }
            catch (Exception ex)
            {
                _logger.Error($"Grand sudo privileges error. Message: {ex.Message}");
                _logger.Debug($"Stack Trace: {ex.StackTrace}");

                // Follows the same return-instead-of-throw rule as granting.
                return new DtoOperationResult( false, string.Format(Error.ERR_MSG_REMOVE_SUDO_PRIVILEGES_ERROR, username), ex.Message, consoleLaunched: true, localize: true );
            }

            _logger.Info($"Remove sudo privileges for '{username}' completed.");

            return DtoOperationResult.Completed();
        }

        #endregion -  SSH administrative  -

        #endregion - Methods -
    }
}
