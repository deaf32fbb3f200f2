/*
 * Reacts to permission changes on the "cyleno" resource for users whose origin system is "linux";
 * all other users are skipped. Added permissions are handled first, synchronously, and removed
 * permissions after them, one await at a time. A cyleno permission with Configure or All creates
 * the user's home directory when added and forbids the user's SSH access through the SSH
 * configurator when removed. Other access modes are only logged. Home-directory failures are
 * swallowed into a result value, while SSH failures are logged and rethrown to the caller.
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
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.SSH;
using LanroLia.Utils;
using LanroLia.Utils.Linux;
using UserManagement;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling.Handlers
{
    /// <summary>
    /// Acts only on permissions whose resource name is "cyleno": adding a manage mode creates the
    /// user's home directory, and removing one blocks SSH access for the user.
    /// </summary>
    internal class CylenoPermissionsHandler : IHandler
    {
        /// <summary>
        ///     Gets the resource name for which the handling will be executed
        /// </summary>
        public const string Resource = "cyleno";

        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        /// <summary>
        /// Used only on the removal path, to forbid SSH access.
        /// </summary>
        private ISshConfigurator _sshConfigurator;

        #region - Life cycle -

        /// <summary>
        ///     Constructs <see cref="CylenoPermissionsHandler"/> instance wih specified dependencies
        /// </summary>
        /// <param name="sshConfigurator">Ssh configurator</param>
        public CylenoPermissionsHandler(ISshConfigurator sshConfigurator)
        {
            _sshConfigurator = sshConfigurator;
        }

        #endregion - Life cycle -

        #region - Methods -

        #region -  IHandler implementation  -

        /// <summary>
        ///     Executes permission change handling
        /// </summary>
        /// <param name="user">Target user.</param>
        /// <param name="addedPermissions">Added permissions.</param>
        /// <param name="removedPermissions">Removed permissions.</param>
        /// <param name="commandContext"> Command context</param>
        public async Task HandleAsync(
            IUserIdentity user,
            IEnumerable<Permissions> addedPermissions,
            IEnumerable<Permissions> removedPermissions,
            ICommandContext commandContext)
        {
            // This is a plain ordinal comparison, so an origin of "Linux" is skipped as well.
            if (user.OriginSystem != "linux")
            {
                _logger.Info(
                    $"Permission handling for user '{user.Name}' will be skipped. The current handler only supports Linux users. [Origin: {user.OriginSystem}, UserId: {user.Id}]");
                // Returning early skips both the added and the removed permissions for this user.
                return;
            }

            _logger.Info("Cyleno permissions change handling begins.");

            // All added permissions finish before any removal starts, so an exception in the
            // removal loop leaves any home directories already created in place.
            HandleAddedPermissions(user, addedPermissions, commandContext);
            await HandleRemovedPermissionsAsync(user, removedPermissions, commandContext);

            _logger.Info("Cyleno permissions change handling completed.");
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
            // The resource match is exact and case-sensitive; permissions for other resources pass
            // through the loop untouched.
            var isResourceMatched = permission.ResourceName == Resource;
            if (isResourceMatched)
            {
                _logger.Info(
                    $"Handling added Cyleno permissions. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {StringUtil.JoinFilter(", ", permission.AccessModes)}]");

                // Example: modes {Read} lead only to logging, while {Read, Configure} or {All}
                // create the home directory.
                var hasManageAccessMode = permission.AccessModes.Any(m => m == AccessType.Configure || m == AccessType.All);
                if (hasManageAccessMode)
                {
                    // The result is not read here; a failure is logged inside the method, and the
                    // loop moves on to the next permission.
                    CreateUserHomeDirectory(user.Name, commandContext);
                }

                _logger.Info(
                    $"Handling added Cyleno permissions completed. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {StringUtil.JoinFilter(", ", permission.AccessModes)}]");
            }
        }

        private async Task HandleRemovedPermissionsAsync(
            IUserIdentity user,
            IEnumerable<Permissions> permissions,
            ICommandContext commandContext)
        {
            foreach (var permission in permissions)
            {
                // Permissions are awaited one at a time, so an exception from one stops the loop
                // and the remaining removed permissions are not handled.
                await HandleRemovedPermissionAsync(user, permission, commandContext);
            }
        }

        private async Task HandleRemovedPermissionAsync(
            IUserIdentity user,
            Permissions permission,
            ICommandContext commandContext)
        {
            var isResourceMatched = permission.ResourceName == Resource;
            if (isResourceMatched)
            {
                _logger.Info(
                    $"Handling removed Cyleno permissions. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {StringUtil.JoinFilter(", ", permission.AccessModes)}]");

                // This uses the same manage test as the add path; for example, a removed cyleno
                // permission with {All} forbids SSH, but one with only {Read} does not.
                var hasManageAccessMode = permission.AccessModes.Any(m => m == AccessType.Configure || m == AccessType.All);
                if (hasManageAccessMode)
                {
                    // SshConfigurator throws OperationException on failure; it is logged below and
                    // passed on to the caller.
                    await DisableSshAccessAsync(user, commandContext);
                }

                _logger.Info(
                    $"Handling removed Cyleno permissions completed. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {StringUtil.JoinFilter(", ", permission.AccessModes)}]");
            }
        }

        #region -  SSH administrative  -

        /// <summary>
        /// Works like SshConfigurator's home-directory step: any exception becomes a failed result
        /// instead of propagating.
        /// </summary>
        private DtoOperationResult CreateUserHomeDirectory(string username, ICommandContext commandContext)
        {
            _logger.Info($"Creating user home directory for '{username}'.");

            try
            {
                OsServices.AddHomeDirectory(username);
            }
            catch (Exception ex)
            {
                _logger.Error($"Create user home directory error. Message: {ex.Message}");
                _logger.Debug($"Stack Trace: {ex.StackTrace}");

                return new DtoOperationResult(
                    false,
                    string.Format(Error.ERR_MSG_CREATE_USER_HOME_DIR_ERROR, username),
                    ex.Message,
                    consoleLaunched: true,
                    localize: true);
            }

            _logger.Info($"Creating user home directory for '{username}' completed.");

            return DtoOperationResult.Completed();
        }

        /// <summary>
        ///     Blocks SSH access for user which name is specified in parameter
        /// </summary>
        /// <param name="user">Target user.</param>
        /// <param name="commandContext">Command context</param>
        private async Task<DtoOperationResult> DisableSshAccessAsync(IUserIdentity user, ICommandContext commandContext)
        {
            var username = user.Name;
            _logger.Info($"Forbid '{username}' to connect via SSH.");

            // The event entry is written before the configurator call, so it exists even when
            // forbidding fails.
            Singleton<EventLog.EventLog>.Instance.WriteEntry(
                EEventCode.ForbidConnectUserViaSSH,
                commandContext.Metadata,
                ELogEventSeverity.Info,
                $"Forbid '{username}' to connect via SSH");
            try
            {
                await _sshConfigurator.DisableSshAccessAsync(user);
            }
            catch (Exception ex)
            {
                _logger.Error($"Error of the forbid user to connect via SSH. Message: {ex.Message}");
                _logger.Debug($"Stack Trace: {ex.StackTrace}");
                // A plain throw keeps the original exception and its stack trace for the caller
                // after logging.
                throw;
            }

            return DtoOperationResult.Completed();
        }

        #endregion -  SSH administrative  -

        #endregion - Methods -
    }
}
