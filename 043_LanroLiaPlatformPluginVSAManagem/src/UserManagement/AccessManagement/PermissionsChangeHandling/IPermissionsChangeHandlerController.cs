/*
 * Single-method contract that takes one user together with the permissions added to and removed
 * from that user, and completes asynchronously without a command context.
 */
using RoleBasedAccessControlProvider.Models;
using LanroLia.Common.Command;
using System.Collections.Generic;
using System.Threading.Tasks;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement.PermissionsChangeHandling
{
    /// <summary>
    /// Represents controller, that is able to handle passed permissions
    /// </summary>
    internal interface IPermissionsChangeHandlerController
    {
        Task HandlePermissionsChangesAsync(IUserIdentity user,
            IEnumerable<Permissions> addedPermissions,
            IEnumerable<Permissions> removedPermissions);
    }
}
