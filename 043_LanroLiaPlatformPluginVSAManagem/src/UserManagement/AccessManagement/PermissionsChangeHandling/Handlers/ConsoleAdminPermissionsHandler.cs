/*
 * Grants or revokes console admin rights for Linux-origin users by adding them to or removing them
 * from the OS group "consoleadmins". A group change happens only when a permission on the
 * "console" resource carries Full access. Added permissions are handled before removed ones on the
 * same call. An OS failure is turned into a failed result and then thrown as an
 * OperationException, so a failed add stops the call before the removal step runs. All the work is
 * synchronous, and the method returns an already completed task.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using RoleBasedAccessControlProvider.Models;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.PlatformPlugins.VSAManagement.BaseEntities.Exceptions;
using LanroLia.Utils.Linux;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling.Handlers
{
    class ConsoleAdminPermissionsHandler : IHandler
    {
        /// <summary>
        /// Only a permission on this exact resource name that includes AccessType.Full counts as an
        /// admin grant; Read or other modes on "console" leave the group untouched.
        /// </summary>
        private const string AdminIndicationPermissionName = "console";
        private const string SystemAdminGroupName = "consoleadmins";
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public Task HandleAsync(IUserIdentity user, IEnumerable<Permissions> addedPermissions,
            IEnumerable<Permissions> removedPermissions, ICommandContext commandContext)
        {
           
            // The origin check is an exact, case-sensitive match; any other origin returns at once
            // without looking at either permission list.
            if (user.OriginSystem != "linux")
            {
                _logger.Info($"Permission handling for user '{user.Name}' will be skipped. The current handler only supports Linux users. [Origin: {user.OriginSystem}, UserId: {user.Id}]");
                return Task.CompletedTask;
            }
            
            _logger.Info("Admin permissions change handling begins.");

            // Order matters: if both lists carry Full on "console", the user is added and then
            // removed, so the net result is no membership.
            HandleAddedPermissions(user, addedPermissions, commandContext);
            HandleRemovedPermissions(user, removedPermissions, commandContext);
            
            _logger.Info("Admin permissions change handling completed.");
            
            return Task.CompletedTask;
        }

        private void HandleAddedPermissions(IUserIdentity user, IEnumerable<Permissions> permissions, ICommandContext commandContext)
        {
            // Any() stops at the first match, so several matching entries still cause only one
            // group addition; an empty list does nothing.
            if (permissions.Any(p => p.AccessModes.Contains(AccessType.Full) && p.ResourceName == AdminIndicationPermissionName))
            {
                _logger.Info("Handling added admin permissions. [User: " + user.Name + "]");
                var result = AddUserToAdminGroup(user.Name, commandContext);
                if (!result.Successfully)
                {
                    throw new OperationException(result.Message);
                }
                _logger.Info("Handling added admin permissions completed. [User: " + user.Name + "]");
            }
        }

        private void HandleRemovedPermissions(IUserIdentity user, IEnumerable<Permissions> permissions, ICommandContext commandContext)
        {
            // This uses the same match as the added path, so removing a console permission that
            // lacks Full keeps the user in the group.
            if (permissions.Any(p => p.AccessModes.Contains(AccessType.Full) && p.ResourceName == AdminIndicationPermissionName))
            {
                _logger.Info("Handling removed admin permissions. [User: " + user.Name + "]");
                var result = RemoveUserFromAdminGroup(user.Name, commandContext);
                if (!result.Successfully)
                {
                    throw new OperationException(result.Message);
                }
                _logger.Info("Handling removed admin permissions completed. [User: " + user.Name + "]");
            }
        }
        
        /// <summary>
        /// OS failures are caught and logged and returned as a failed result, which the caller
        /// passes on as an <see cref="OperationException"/>.
        /// </summary>
        private DtoOperationResult AddUserToAdminGroup(string username, ICommandContext commandContext)
        {
            _logger.Info($"Add user '{username}' to admin group {SystemAdminGroupName}.");

            try
            {
                // Any exception type from the OS call is caught here, so the caller sees only the
                // failed result.
                OsServices.AddUserToGroup(username, SystemAdminGroupName);
            }
            catch (Exception e)
            {
                _logger.Error($"Add user '{username}' to admin group {SystemAdminGroupName} error. Message: {e.Message}");
                _logger.Debug("Stack Trace: " + e.StackTrace);
                return new DtoOperationResult(false,
                    string.Format(Error.ERR_MSG_ADD_USER_TO_ADMIN_GROUP_ERROR, username, SystemAdminGroupName),
                    e.Message,
                    true,
                    true);
            }

            _logger.Info($"Grand sudo privileges for '{username}' completed.");
            return DtoOperationResult.Completed(null, true);
        }

        /// <summary>
        /// This mirrors AddUserToAdminGroup: an OS error becomes a failed result whose message is
        /// formatted with the username and the group name.
        /// </summary>
        private DtoOperationResult RemoveUserFromAdminGroup(string username, ICommandContext commandContext)
        {
            _logger.Info($"Remove user '{username}' from system admin group {SystemAdminGroupName}.");
            
            try
            {
                OsServices.RemoveUserFromGroup(username, SystemAdminGroupName);
            }
            catch (Exception e)
            {
                _logger.Error($"Remove user '{username}' from system admin group {SystemAdminGroupName} error. Message: {e.Message}");
                _logger.Debug("Stack Trace: " + e.StackTrace);

                return new DtoOperationResult(false,
                    string.Format(Error.ERR_MSG_REMOVE_USER_FROM_ADMIN_GROUP_ERROR, username, SystemAdminGroupName),
                    e.Message,
                    true,
                    true);
            }

            _logger.Info($"Remove user '{username}' from system admin group {SystemAdminGroupName} completed.");
            return DtoOperationResult.Completed(null, true);
        }
    }
}
