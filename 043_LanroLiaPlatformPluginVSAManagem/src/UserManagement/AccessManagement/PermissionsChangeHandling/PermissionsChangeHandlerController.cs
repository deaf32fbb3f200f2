/*
 * Runs a user's permission changes through an ordered list of handlers. It first logs the user and
 * a summary of the added and removed permissions, each written as the resource name, a dash and
 * its joined access modes. It then builds one command context and passes it, along with the same
 * two permission sequences, to every handler in turn. Each handler is awaited before the next one
 * starts, and an exception from any handler propagates and skips the handlers after it. The
 * permission sequences are enumerated once for logging and again by each handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NLog;
using RoleBasedAccessControlProvider.Models;
using LanroLia.Common.Command;
using LanroLia.Common.Log;
using LanroLia.Common.Task;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling.Handlers;
using LanroLia.Utils;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling
{
    class PermissionsChangeHandlerController : IPermissionsChangeHandlerController
    {
        private IEnumerable<IHandler> _permissionsChangeHandlers;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public PermissionsChangeHandlerController(IEnumerable<IHandler> permissionsChangeHandlers)
        {
            _permissionsChangeHandlers = permissionsChangeHandlers;
        }

        public async Task HandlePermissionsChangesAsync(IUserIdentity user, 
            IEnumerable<Permissions> addedPermissions, IEnumerable<Permissions> removedPermissions)
        {

            _logger.Info($"Permissions change handling begins. " +
                         $"[Username: {user.Name}, UserId: {user.Id}, Origin: {user.OriginSystem}]");
            
            _logger.Info($"Added permissions: " +
                         $"{StringUtil.JoinFilter(", ", addedPermissions.Select(p => p.ResourceName + "-" + StringUtil.JoinFilter(", ", p.AccessModes)))}");
            _logger.Info($"Removed permissions: " +
                         $"{StringUtil.JoinFilter(", ", removedPermissions.Select(p =>  p.ResourceName + "-" + StringUtil.JoinFilter(", ", p.AccessModes)))}");

            var commandContext = CreateCommandContext(user);
            
            // Handlers run in the order the injected sequence yields them.
            foreach (var handler in _permissionsChangeHandlers)
            {
                await handler.HandleAsync(user, addedPermissions, removedPermissions, commandContext);
            }
            
            _logger.Info($"Permissions change handling completed.");
        }

        /// <summary>
        /// The token source stays local and is never cancelled here, and the Progress instance has
        /// no handler attached; the metadata marks the entity as a user under its name.
        /// </summary>
        private ICommandContext CreateCommandContext(IUserIdentity user)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var progress = new Progress<ITaskProgress>();

            var meta = PlatformPluginCommandMetadata.CreateMetadata(new Dictionary<string, string>
            {
                ["entity_type_info"] = "user",
                ["entity_name"] = user.Name,
                ["type_info"] = "user"
            },true);

            var context = new CommandContext(cancellationTokenSource.Token, progress, meta);
            
            return context;
        }
    }
}
