/*
 * Holds an immutable description of an access edit: one user plus groups and roles to add and to
 * remove. The shorter constructors all chain to the full one and fill every set they omit with an
 * empty sequence, so properties they did not receive are empty rather than null. The full
 * constructor stores what it is given as it is, with no null checks.
 */
using System.Collections.Generic;
using System.Linq;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Interfaces;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement
{
    public class UserAccessEditContext : IUserAccessEditContext
    {
        public UserAccessEditContext(IUserIdentity user, IEnumerable<string> groupsToInclude, IEnumerable<string> groupsToExclude, IEnumerable<RoleType> rolesToInclude,
            IEnumerable<RoleType> rolesToExclude)
        {
            User = user;
            GroupsToInclude = groupsToInclude;
            GroupsToExclude = groupsToExclude;
            RolesToInclude = rolesToInclude;
            RolesToExclude = rolesToExclude;
        }

        /// <summary>
        /// This sets groups and roles to include; both exclusion sets are empty.
        /// </summary>
        public UserAccessEditContext(IUserIdentity user, IEnumerable<string> groupsToInclude, IEnumerable<RoleType> rolesToInclude)
            : this(user, groupsToInclude, Enumerable.Empty<string>(), rolesToInclude, Enumerable.Empty<RoleType>())
        {
        }

        /// <summary>
        /// Only roles to include are set; all group sets and role exclusions are empty.
        /// </summary>
        public UserAccessEditContext(IUserIdentity user, IEnumerable<RoleType> rolesToInclude)
            : this(user, Enumerable.Empty<string>(), Enumerable.Empty<string>(), rolesToInclude, Enumerable.Empty<RoleType>())
        {
        }

        /// <summary>
        /// Roles to include and to exclude are set; both group sets are empty.
        /// </summary>
        public UserAccessEditContext(IUserIdentity user, IEnumerable<RoleType> rolesToInclude, IEnumerable<RoleType> rolesToExclude)
            : this(user, Enumerable.Empty<string>(), Enumerable.Empty<string>(), rolesToInclude, rolesToExclude)
        {
        }

        public IUserIdentity User { get; }
        public IEnumerable<string> GroupsToInclude { get; }
        public IEnumerable<string> GroupsToExclude { get; }
        public IEnumerable<RoleType> RolesToInclude { get; }
        public IEnumerable<RoleType> RolesToExclude { get; }
    }
}
