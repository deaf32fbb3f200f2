/*
 * Carries a user edit together with the groups and roles to add to or remove from that user, and
 * exposes the user's identity through IUserAccessEditContext. It extends UserEditContext, so the
 * base-class fields travel with it. The four-list constructor runs the parameterless base
 * constructor, while the five-argument one hands its user to the base class so that User returns
 * it.
 */
using System.Collections.Generic;
using global::UserManagement.DTO;
using AccountProvider.Models;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Interfaces;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    public class PrivilegedUserEditContext : UserEditContext, IUserAccessEditContext
    {
        public IEnumerable<string> GroupsToInclude { get; set; }
        public IEnumerable<string> GroupsToExclude { get; set; }
        public IEnumerable<RoleType> RolesToInclude { get; set; }
        public IEnumerable<RoleType> RolesToExclude { get; set; }

        public PrivilegedUserEditContext() : base()
        { }

        public PrivilegedUserEditContext(
            IEnumerable<string> groupsToInclude, 
            IEnumerable<string> groupsToExclude, 
            IEnumerable<RoleType> rolesToInclude,
            IEnumerable<RoleType> rolesToExclude)
        {
            GroupsToInclude = groupsToInclude;
            GroupsToExclude = groupsToExclude;
            RolesToInclude = rolesToInclude;
            RolesToExclude = rolesToExclude;
        }

        public PrivilegedUserEditContext(
            IUserIdentity user,
            IEnumerable<string> groupsToInclude,
            IEnumerable<string> groupsToExclude,
            IEnumerable<RoleType> rolesToInclude,
            IEnumerable<RoleType> rolesToExclude)
            : base(user)
        {
            GroupsToInclude = groupsToInclude;
            GroupsToExclude = groupsToExclude;
            RolesToInclude = rolesToInclude;
            RolesToExclude = rolesToExclude;
        }

        /// <summary>
        /// Returns the inherited UserIdentity, which the five-argument constructor fills from its
        /// user argument.
        /// </summary>
        public IUserIdentity User => UserIdentity;
    }
}
