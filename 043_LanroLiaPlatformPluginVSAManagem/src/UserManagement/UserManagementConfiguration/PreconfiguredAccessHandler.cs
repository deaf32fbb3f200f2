/*
 * Applies access rules from configuration to the users stored in the access control manager.
 * RegisterConfiguredAccess works through each account permissions configurator in turn. For every
 * preconfigured user entry, it resolves the identity through that configurator's user data
 * provider. It then registers the user with the configured roles, groups, editability and
 * modifiers, or updates an existing user's roles and flags. Afterwards, locked users of the same
 * origin system that are absent from the entries are made editable.
 */
using NLog;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.AccountResolver;
using RoleBasedAccessControlProvider.Models;
using LanroLia.Common.Log;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccessManagement;
using LanroLia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    /// <summary>
    /// Represents a preconfigured access handler which parse
    /// the configured access and execute action to apply it.
    /// </summary>
    internal class PreconfiguredAccessHandler : IPreconfiguredAccessRegistrator
    {
        /// <summary>
        /// Processed in enumeration order. Each configurator supplies its own preconfigured
        /// entries, user data provider and origin system.
        /// </summary>
        private IEnumerable<IAccountPermissionsConfigurator> _permissionsConfigurators;
        private IUserAccessControlManager _accessControlManager;
        private IDefaultGroupsProvider _defaultGroupsProvider;
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public PreconfiguredAccessHandler(
            IEnumerable<IAccountPermissionsConfigurator> permissionsConfigurators,
            IUserAccessControlManager accessControlManager, IDefaultGroupsProvider defaultGroupsProvider)
        {
            _permissionsConfigurators = permissionsConfigurators;
            _accessControlManager = accessControlManager;
            _defaultGroupsProvider = defaultGroupsProvider;
        }

        public void RegisterConfiguredAccess()
        {
            _logger.Info("Try registering configured access rules.");
            AddPreconfiguredUserAccess();
        }

        private void AddPreconfiguredUserAccess()
        {
            foreach (IAccountPermissionsConfigurator permissionsConfigurator in _permissionsConfigurators)
            {
                // The entries are turned into a list because they are read twice: once to
                // configure each user, and again in AllowEditNotConfiguredUsers to check which
                // names were configured.
                IEnumerable<MemberInfo> userRoles = permissionsConfigurator.GetPreconfiguredUserRoles()
                    .ToList();
                foreach (MemberInfo userRole in userRoles)
                {
                    // Nothing here catches exceptions. An unsupported role or an unknown group in
                    // one entry therefore stops the remaining entries and the later configurators.
                    ConfigureUserAccess(permissionsConfigurator.UserDataProvider, userRole);
                }
                // This gets the same entry list, so any user named in it keeps the editability its
                // entry set.
                AllowEditNotConfiguredUsers(
                    permissionsConfigurator, userRoles);
            }
        }

        /// <summary>
        /// Unlocks leftover locks. A stored user of this configurator's origin system that is not
        /// editable, and whose name matches no entry, gets IsEditable set to true. Its current
        /// roles (from AllRoles) and modifiers type are passed back unchanged. Example: a locked
        /// stored user ops with no ops entry becomes editable, while an editable user or a user
        /// named in the entries is skipped. Matching uses the exact Name, not the Id.
        /// </summary>
        private void AllowEditNotConfiguredUsers(
            IAccountPermissionsConfigurator permissionsConfigurator, IEnumerable<MemberInfo> userRoles)
        {
            // Get users of the correct source of accounts. ex.: linux, host, vcenter
            // Then exclude users from preconfigured permission file
            IEnumerable<RoleBasedAccessControlProvider.Models.User> notConfiguredExistUsers = _accessControlManager.GetUsers()
                .Where(p => p.OriginSystem == permissionsConfigurator.OriginSystem);

            foreach (RoleBasedAccessControlProvider.Models.User user in notConfiguredExistUsers)
            {
                if (!user.IsEditable && !userRoles.Any(p => p.Name == user.Name))
                {
                    try
                    {
                        _accessControlManager.UpdateUserProperties(
                            user, user.AllRoles.Select(p => (DtoRoleType)p.Role), isEditable: true, modifiersType: user.AccessModifiersType);
                    }
                    catch (Exception)
                    {
                        _logger.Info($"User '{user.Name}' was not found. [Origin: {user.OriginSystem}]");
                    }
                }                
            }
        }

        /// <summary>
        /// Matches the configured entry to a stored user by the Id of the resolved identity, not by
        /// name. If no stored user has that Id, a new registration follows; otherwise an update
        /// runs only when NeedChangeUserProperties returns true.
        /// </summary>
        private void ConfigureUserAccess(IUserDataProvider userDataProvider, MemberInfo userRole)
        {
            UserIdentity userIdentity = userDataProvider.GetUserIdentityByName(userRole.Name);

            // A name the user data provider cannot resolve only causes a warning. The entry is
            // skipped and processing continues.
            if (userIdentity == null)
            {
                _logger.Warn($"User '{userRole.Name}' not found.");
                return;
            }

            var existingUserAccess = _accessControlManager.GetUsers()
                .FirstOrDefault(p => userIdentity.Id == p.Id);

            if (existingUserAccess == null)
            {
                RegisterNewUserAccess(userIdentity, userRole);
            }
            else if (NeedChangeUserProperties(userRole, existingUserAccess))
            {
                ChangeExistingUserAccess(userIdentity, userRole);
            }
        }

        /// <summary>
        /// Updates only the roles, editability and modifiers type. VsaGroup members of the entry
        /// are filtered out and not passed on. Role names are parsed lazily, so an unsupported name
        /// throws only when the roles sequence is enumerated.
        /// </summary>
        private void ChangeExistingUserAccess(UserIdentity userIdentity, MemberInfo userRole)
        {
            var roles = FilterMembers(userRole.MemberOf, MemberType.VsaGroupRole)
                .ToList().Select(p => ParseRole(p.Name));
            _accessControlManager.UpdateUserProperties(
                userIdentity, roles, userRole.IsEditable, userRole.ModificatorType);
        }

        /// <summary>
        /// Equivalent to !userRole.IsEditable || !userAccess.IsEditable, so the update is skipped
        /// only when both the entry and the stored user are editable. Example: an editable entry
        /// with a locked stored user leads to an update that unlocks the user. A locked entry leads
        /// to an update on every run, which reapplies its roles.
        /// </summary>
        private bool NeedChangeUserProperties(MemberInfo userRole, RoleBasedAccessControlProvider.Models.User userAccess)
        {
            return !userRole.IsEditable
                || userRole.IsEditable && !userAccess.IsEditable;
        }

        private bool RegisterNewUserAccess(UserIdentity userIdentity, MemberInfo userRole)
        {
            if (userIdentity == null)
                return false;
            // The entry's MemberOf is split into VsaGroupRole members (roles) and VsaGroup members
            // (groups). Members of any other type are dropped.
            IEnumerable<MemberInfo> roles = FilterMembers(userRole.MemberOf, MemberType.VsaGroupRole).ToList();
            IEnumerable<MemberInfo> groups = FilterMembers(userRole.MemberOf, MemberType.VsaGroup).ToList();
            RegisterUser(userIdentity.Name, userIdentity.OriginSystem, roles, groups,
                userRole.IsEditable, userRole.ModificatorType);
            return true;
        }

        private void RegisterUser(
            string userName,
            string originSystem,
            IEnumerable<MemberInfo> rolesMember,
            IEnumerable<MemberInfo> groupsMember,
            bool isEditable,
            AccessModifiersType modifiersType)
        {
            _logger.Info(
                $"Register user from config. [" +
                $"User: {userName}, " +
                $"UserOrigin: {originSystem}, " +
                $"Groups: {StringUtil.JoinFilter(", ", groupsMember.Select(p => p.Name))}, " +
                $"Roles: {StringUtil.JoinFilter(", ", rolesMember.Select(p => p.Name))}]" +
                $"IsEditable: {isEditable}" +
                $"ModifiersType: {modifiersType.ToString()}");

            // Both Select calls are deferred. ParseRole and GetGroupIdByName run only when these
            // sequences are enumerated, so an unknown role or a missing group throws at that
            // point, after the registration has already been logged.
            IEnumerable<DtoRoleType> roles = rolesMember.Select(p => ParseRole(p.Name));
            IEnumerable<string> groups = groupsMember.Select(group => GetGroupIdByName(group.Name));
            _accessControlManager.RegisterUser(userName, originSystem, roles, groups, isEditable, modifiersType);
        }

        private IEnumerable<MemberInfo> FilterMembers(IEnumerable<MemberInfo> members, MemberType targetType)
        {
            return members.Where(p => p.Type == targetType);
        }

        private void AddPreconfiguredGroups()
        {
            // Get group permission ex.: 'docker' to roles 'console_user'.
            IEnumerable<MemberInfo> groupRoles = _defaultGroupsProvider.GetGroupRoles();
            foreach (MemberInfo group in groupRoles)
            {
                RegisterGroup(group);
            }
        }

        private void RegisterGroup(MemberInfo group)
        {
            _logger.Info($"Register group from config. [{group.Name}, " +
                $"{StringUtil.JoinFilter(", ", group.MemberOf.Select(p => p.Name))}, IsEditable: {group.IsEditable}]");
            var groupContext = new DtoGroupCreationContext()
            {
                GroupName = group.Name,
                Description = "",
                RolesToInclude = group.MemberOf.Select(p => ParseRole(p.Name))
            };
            _accessControlManager.CreateGroup(groupContext, group.IsEditable);
        }

        /// <summary>
        /// Throws InvalidOperationException when no group has this name, including when the manager
        /// returns no group list.
        /// </summary>
        private string GetGroupIdByName(string name)
        {
            IAccessGroup group = GetGroupByName(name);
            if (group == null)
            {
                _logger.Warn($"Group '{name}' not found.");
                throw new InvalidOperationException(string.Format(Error.ERR_MSG_GROUP_NAME_NOT_FOUND, name));
            }

            return group.Id;
        }

        /// <summary>
        /// Returns the first group whose Name equals the given name, compared with case-sensitive
        /// string equality. Returns null when there is no match or when GetGroups returns null.
        /// </summary>
        private IAccessGroup GetGroupByName(string name)
        {
            IEnumerable<IAccessGroup> groups = _accessControlManager.GetGroups();
            if (groups == null) return null;
            return groups.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Matching ignores case, so "Global_Admin" maps to GlobalAdministrator. Any other name throws
        /// NotImplementedException and stops the current registration.
        /// </summary>
        private DtoRoleType ParseRole(string roleStr)
        {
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
            _logger.Warn($"Permissions role '{roleStr}' not supported.");
            throw new NotImplementedException(string.Format(Error.ERR_MSG_ROLE_NOT_SUPPORTED, roleStr));
        }
    }
}
