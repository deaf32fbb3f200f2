using AccountProvider.Models;
using RoleBasedAccessControlProvider;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    /// <summary>
    /// Contains the user creation context and user permissions (roles and groups)
    /// which are need to create the user.
    /// </summary>
    public class PrivilegedUserCreationContext
    {
        /// <summary>
        /// Both include lists start empty rather than null, so callers can enumerate them without a
        /// null check.
        /// </summary>
        public UserCreationContext AccountCreationContext { get; set; }
        public IEnumerable<string> GroupsToInclude { get; set; } = Enumerable.Empty<string>();
        public IEnumerable<RoleType> RolesToInclude { get; set; } = Enumerable.Empty<RoleType>();
    }
}
