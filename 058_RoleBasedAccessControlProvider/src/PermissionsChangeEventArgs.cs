/*
 * Carries one user's permissions before and after a change to its access, as RbacProvider raises
 * it through PermissionsChanged. A sequence is empty when the user is not registered at that
 * moment.
 */
using System;
using System.Collections.Generic;
using RoleBasedAccessControlProvider.Models;
using UserManagement.DTO;

namespace RoleBasedAccessControlProvider
{
    public class PermissionsChangeEventArgs : EventArgs
    {
        public IUserIdentity User { get; }
        public IEnumerable<Permissions> PreviousPermissions { get; }
        public IEnumerable<Permissions> CurrnetPermissions { get; }

        public PermissionsChangeEventArgs(IUserIdentity user, IEnumerable<Permissions> previousPermissions, IEnumerable<Permissions> currentPermissions)
        {
            User = user;
            PreviousPermissions = previousPermissions;
            CurrnetPermissions = currentPermissions;
        }
    }
}
