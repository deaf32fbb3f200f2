using RoleBasedAccessControlProvider.Models;
using LanroLia.Common.Command;
using System.Collections.Generic;
using System.Threading.Tasks;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling.Handlers
{
    /// <summary>
    /// Represents handler for permission change event
    /// It process added or removed permissions for specified user.
    /// </summary>
    internal interface IHandler
    {
        /// <summary>
        /// Processes one permission change for a user; the command context is passed in to carry
        /// out the related work.
        /// </summary>
        Task HandleAsync(IUserIdentity user, 
            IEnumerable<Permissions> addedPermissions, 
            IEnumerable<Permissions> removedPermissions, 
            ICommandContext commandContext);
    }
}
