/*
 * Turns changes to the "ssh" permission of a Linux-origin user into SSH access changes. Each added
 * permission is checked first, then each removed one, one at a time and awaited in order, and only
 * entries whose resource is exactly "ssh" have any effect. An added ssh permission with Read or
 * Full enables SSH through the injected configurator and then creates the home directory. An added
 * one with any other modes disables SSH. A removed one with Read or Full disables SSH. Every
 * enable or disable writes an event log entry before it calls the configurator. Failures are
 * logged and returned as failed results that the callers do not act on, so processing goes on.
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
using LanroLia.Platform.Plugin.VSAManagement.EventLog;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.SSH;
using LanroLia.Utils;
using LanroLia.Utils.Linux;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling.Handlers
{
    class SshPermissionsHandler : IHandler
    {
        /// <summary>
        /// The match against ResourceName is exact and case-sensitive.
        /// </summary>
        public const string Resource = "ssh";
        private ISshConfigurator _sshConfigurator;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public SshPermissionsHandler(ISshConfigurator sshConfigurator)
        {
            _sshConfigurator = sshConfigurator;
        }
        
        public async Task HandleAsync(IUserIdentity user, IEnumerable<Permissions> addedPermissions, 
            IEnumerable<Permissions> removedPermissions, ICommandContext commandContext)
        {
            // Users from other origins are skipped entirely, so neither list is looked at.
            if (user.OriginSystem != "linux")
            {
                _logger.Info($"Permission handling for user '{user.Name}' will be skipped. The current handler only supports Linux users. [Origin: {user.OriginSystem}, UserId: {user.Id}]");
                return;
            }
            
            _logger.Info("Ssh permissions change handling begins.");
            
            // If the same ssh Read permission is both added and removed, access is enabled and
            // then disabled, leaving SSH disabled.
            await HandleAddedPermissionsAsync(user, addedPermissions, commandContext);
            await HandleRemovedPermissionsAsync(user, removedPermissions, commandContext);
            
            _logger.Info("Ssh permissions change handling completed.");
        }

        private async Task HandleAddedPermissionsAsync(IUserIdentity user, IEnumerable<Permissions> permissions, ICommandContext commandContext)
        {
            // Permissions are handled one after another; each await finishes before the next entry
            // starts.
            foreach (var permission in permissions)
            {
                await HandleAddedPermissionAsync(user, permission, commandContext);
            }
        }

        private async Task HandleAddedPermissionAsync(IUserIdentity user, Permissions permission, ICommandContext commandContext)
        {
            if (permission.ResourceName == Resource)
            {
                _logger.Info($"Handling added SSH permissions. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {permission.AccessModes}]");
                
                // For example, modes [Read] or [Full] enable access, while an empty mode list
                // makes Any() return false and so disables access.
                if (permission.AccessModes.Any(mode => mode == AccessType.Read || mode == AccessType.Full))
                {
                    await EnableSshAccessAsync(user, commandContext);
                    // The home directory step runs whether or not enabling succeeded, and its
                    // result is not checked, so a failure shows only in the log.
                    CreateUserHomeDirectory(user.Name, commandContext);
                }
                else
                {
                    // The disable result is not checked here, so a configurator failure does not
                    // stop the remaining permissions.
                    await DisableSshAccessAsync(user, commandContext);
                }

                _logger.Info($"Handling added SSH permissions completed. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {permission.AccessModes}]");
            }
        }

        private async Task HandleRemovedPermissionsAsync(IUserIdentity user, IEnumerable<Permissions> permissions, ICommandContext commandContext)
        {
            foreach (var permission in permissions)
            {
                await HandleRemovedPermissionAsync(user, permission, commandContext);
            }
        }
        
        private async Task HandleRemovedPermissionAsync(IUserIdentity user, Permissions permission, ICommandContext commandContext)
        {
            if (permission.ResourceName == Resource)
            {
                _logger.Info($"Handling removed SSH permissions. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {permission.AccessModes}]");
                
                // Removing an ssh permission that has neither Read nor Full leaves SSH access as
                // it is.
                if (permission.AccessModes.Any(mode => mode == AccessType.Read || mode == AccessType.Full))
                {
                    await DisableSshAccessAsync(user, commandContext);
                }
                
                _logger.Info($"Handling removed SSH permissions completed. [User: {user.Name}, Permission: {permission.ResourceName}, AccessMode: {permission.AccessModes}]");
            }
        }

        private async Task EnableSshAccessAsync(IUserIdentity user, ICommandContext commandContext)
        {
            _logger.Info($"Enable SSH access in system for user '{user.Name}'.");
            var result = await AllowConnectUserSSHAsync(user, commandContext);
            // Only the success flag is logged; the result is not returned, so callers cannot tell
            // whether enabling worked.
            _logger.Info($"Enable SSH access in system for user '{user.Name}' completed: {result.Successfully}");
        }
        
        private async Task<DtoOperationResult> AllowConnectUserSSHAsync(IUserIdentity user, ICommandContext cmdContext)
        {
            _logger.Info("Allow '" + user.Name + "' to connect via SSH.");

            // The event entry is written before the attempt, so it is recorded even when the
            // configurator then throws.
            Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.AllowConnectUserViaSSH, cmdContext.Metadata,
                LanroLia.Common.DTO.Events.ELogEventSeverity.Info, ("Allow '" + user.Name + "' to connect via SSH"));

            try
            {
                await _sshConfigurator.AllowConnectUserSshAsync(user);
            }
            catch (Exception e)
            {
                _logger.Error("Error of the allow user to connect via SSH. Message: " + e.Message);
                _logger.Debug("Stack Trace: " + e.StackTrace);
                // The message is formatted with the username, and the exception text is kept
                // beside it.
                return new DtoOperationResult(false,
                    string.Format(Error.ERR_MSG_ALLOW_CONNECT_USER_SSH_ERROR, user.Name), e.Message,
                    true, true);
            }
            
            return DtoOperationResult.Completed(null, true);
        }
        
        private async Task<DtoOperationResult> DisableSshAccessAsync(IUserIdentity user, ICommandContext commandContext)
        {
            var username = user.Name;
            
            _logger.Info("Forbid '" + username + "' to connect via SSH.");

            // As on the allow path, the event is logged before the configurator call and whatever
            // its outcome.
            Singleton<EventLog.EventLog>.Instance.WriteEntry(EEventCode.ForbidConnectUserViaSSH, commandContext.Metadata,
                LanroLia.Common.DTO.Events.ELogEventSeverity.Info, ("Forbid '" + username + "' to connect via SSH"));
            
            try
            {
                await _sshConfigurator.DisableSshAccessAsync(user);
            }
            catch (Exception e)
            {
                _logger.Error("Error of the forbid user to connect via SSH. Message: " + e.Message);
                _logger.Debug("Stack Trace: " + e.StackTrace);

                return new DtoOperationResult(false,
                    string.Format(Error.ERR_MSG_FORBID_CONNECT_USER_SSH_ERROR, username), e.Message,
                    true, true);
            }
            
            return DtoOperationResult.Completed(null, true);
        }
        
        /// <summary>
        /// This wraps OsServices.AddHomeDirectory and turns any exception into a failed result
        /// formatted with the username instead of letting it propagate.
        /// </summary>
        private DtoOperationResult CreateUserHomeDirectory(string username, ICommandContext commandContext)
        {
            _logger.Info("Creating user home directory for '" + username + "'.");

            try
            {
                OsServices.AddHomeDirectory(username);
            }
            catch (Exception e)
            {
                _logger.Error("Create user home directory error. Message: " + e.Message);
                _logger.Debug("Stack Trace: " + e.StackTrace);
                return new DtoOperationResult(false,
                    string.Format(Error.ERR_MSG_CREATE_USER_HOME_DIR_ERROR, username), e.Message,
                    true, true);
            }
            
            _logger.Info("Creating user home directory for '" + username + "' completed.");

            return DtoOperationResult.Completed(null, true);
        }
    }
}
