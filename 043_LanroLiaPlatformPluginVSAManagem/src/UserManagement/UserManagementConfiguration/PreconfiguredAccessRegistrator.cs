/*
 * Seeds access control from configuration, but only when the access control manager reports no
 * users. RegisterConfiguredAccess first creates any default groups not yet present, then registers
 * the preconfigured users, because a user's group names are turned into group ids and a missing
 * group throws. Each permissions configurator supplies entries of user roles. Each entry's name is
 * looked up through that configurator's user data provider, and only users found there are
 * registered. Role names are mapped to a fixed set of role types by case-insensitive comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NLog;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.Models;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement;
using LanroLia.Utils;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    class PreconfiguredAccessRegistrator : IPreconfiguredAccessRegistrator
    {
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private IEnumerable<IAccountPermissionsConfigurator> _permissionsConfigurators;
        private IUserAccessControlManager _accessControlManager;
        private IDefaultGroupsProvider _defaultGroupsProvider;

        public PreconfiguredAccessRegistrator(IEnumerable<IAccountPermissionsConfigurator> permissionsConfigurators,
            IUserAccessControlManager accessControlManager, IDefaultGroupsProvider defaultGroupsProvider)
        {
            _permissionsConfigurators = permissionsConfigurators;
            _accessControlManager = accessControlManager;
            _defaultGroupsProvider = defaultGroupsProvider;
        }
        public void RegisterConfiguredAccess()
        {
            _logger.Info("Try registering configured access rules.");
            if (this.NeedPregonfigureMembers())
            {
                _logger.Info("Roles will be loaded from configuration file.");
                this.AddPreconfiguredGroups();
                this.AddPreconfiguredUserAccess();
            }
        }
        private bool NeedPregonfigureMembers()
        {
            // A null user list gives null != true, which is true, and so does an empty list. Any
            // existing user gives false and skips all seeding.
            return _accessControlManager.GetUsers()?.Any() != true;
        }
        private void AddPreconfiguredUserAccess()
        {
            foreach (var configurator in _permissionsConfigurators)
            {
                foreach (var userRoles in configurator.GetPreconfiguredUserRoles())
                {
                    //userinfo is only valid if system contains info for this user. 
                    //Because we need the userId and not only the username for the same usernames in different systems an lookup is required
                    var userInfo = configurator.UserDataProvider.GetUserIdentityByName(userRoles.Name);

                    // Names the user data provider does not know are skipped without logging.
                    if (userInfo != null)
                    {
                        // The lists are built here, so the later logging and role mapping in
                        // RegisterUser reuse them instead of re-running the filter. A member whose
                        // type is neither Role nor Group goes into neither list.
                        var rolesMember = FilterMembers(userRoles.MemberOf, MemberType.Role).ToList();
                        var groupsMember = FilterMembers(userRoles.MemberOf, MemberType.Group).ToList();
                        // The name and origin come from the looked-up identity, not from the
                        // configured entry.
                        RegisterUser(userInfo.Name, userInfo.OriginSystem, rolesMember, groupsMember, userRoles.IsEditable);
                    }
                }
            }
        }

        private void RegisterUser(
            string userName,
            string originSystem,
            IEnumerable<MemberInfo> rolesMember,
            IEnumerable<MemberInfo> groupsMember,
            bool isEditable)
        {
            _logger.Info($"Register user from config. [User: {userName}, UserOrigin: {originSystem}, Groups: {StringUtil.JoinFilter(", ", groupsMember.Select(p => p.Name))}, Roles: {StringUtil.JoinFilter(", ", rolesMember.Select(p => p.Name))}]");
            // Both projections are lazy. ParseRole and GetGroupIdByName run only when the manager
            // enumerates them, so an unknown role or group name throws from inside that call, not
            // here.
            var roles = rolesMember.Select(p => this.ParseRole(p.Name));

            var groups = groupsMember
                .Select(group => this.GetGroupIdByName(group.Name));
            _accessControlManager.RegisterUser(userName, originSystem, roles, groups, isEditable, AccessModifiersType.None);
        }

        private IEnumerable<MemberInfo> FilterMembers(IEnumerable<MemberInfo> members, MemberType targetType)
        {

            return members.Where(p => p.Type == targetType);

        }
        /// <summary>
        /// Called before users are registered, so the default groups exist when users
        /// reference them.
        /// </summary>
        private void AddPreconfiguredGroups()
        {
            // A group made on an earlier start that registered no user is kept as it is.
            foreach (var groupRoles in _defaultGroupsProvider.GetGroupRoles().Where(p => GetGroupByName(p.Name) == null))
            {
                this.RegisterGroup(groupRoles);
            }
        }

        private void RegisterGroup(MemberInfo @group)
        {
            _logger.Info($"Register group from config. [{group.Name}, {StringUtil.JoinFilter(", ", @group.MemberOf.Select(p => p.Name))}, IsEditable: {@group.IsEditable}]");

            var context = new DtoGroupCreationContext
            {
                GroupName = @group.Name,
                Description = "",
                RolesToInclude = @group.MemberOf.Select(p => this.ParseRole(p.Name))
            };
            _accessControlManager.CreateGroup(context, group.IsEditable);
        }

        private string GetGroupIdByName(string name)
        {
            var accessGroup = GetGroupByName(name);
            if (accessGroup == null)
            {
                _logger.Warn("Group '" + name + "' not found.");
                // The text comes from a localized resource, with the group name filled in.
                throw new InvalidOperationException(string.Format(Error.ERR_MSG_GROUP_NAME_NOT_FOUND, name));
            }

            return accessGroup.Id;
        }

        private IAccessGroup GetGroupByName(string name)
        {

            // Each lookup fetches the whole group list again, so the filter in
            // AddPreconfiguredGroups queries the manager once per configured group.
            var groups = _accessControlManager.GetGroups();
            // The match is exact and case-sensitive, and the first match wins. It returns null
            // when the manager returns null or no group has that name.
            return groups?.FirstOrDefault(p => p.Name == name);

        }

        /// <summary>
        /// Matching ignores case, so "Global_Admin" maps to GlobalAdministrator; any other name
        /// throws.
        /// </summary>
        private DtoRoleType ParseRole(string roleStr)
        {

            // A null role name throws NullReferenceException here instead of reaching the
            // unsupported-role path below.
            if (roleStr.Equals("global_admin", StringComparison.InvariantCultureIgnoreCase))
            {
                return DtoRoleType.GlobalAdministrator;
            }
            if (roleStr.Equals("console_user", StringComparison.InvariantCultureIgnoreCase))
            {
                return DtoRoleType.ConsoleUser;
            }
            if (roleStr.Equals("cyleno_service", StringComparison.InvariantCultureIgnoreCase))
            {
                return DtoRoleType.CylenoService;
            }
            // Reached for any name outside the three above, including an empty string. The warning
            // is logged before the exception is raised.
            _logger.Warn("Permissions role '" + roleStr + "' not supported.");
            throw new NotImplementedException(
                string.Format(Error.ERR_MSG_ROLE_NOT_SUPPORTED, roleStr));
        }
    }
}
