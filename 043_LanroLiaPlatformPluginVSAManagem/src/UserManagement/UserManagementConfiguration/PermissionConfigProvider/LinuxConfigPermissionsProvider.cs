/*
 * Reads default Linux user permissions from application configuration and turns each configured
 * user into a member record listing its roles and groups. GetUsersPermissions walks the
 * UsersPermission:UsersRoles section and picks the Linux child. For each entry it reads the name,
 * the role and group lists, visibility, editability and an access modifier, filling gaps with
 * defaults. Each entry is logged and then passed to CreateMemberInfo, which wraps the roles and
 * groups as nested member records. A null configuration or a missing section yields an empty list
 * with a warning instead of an error.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Configuration;
using NLog;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.PermissionConfigProvider;
using LanroLia.Common.Log;
using LanroLia.Utils;
using AccessControlProvider;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.PermissionConfigProvider
{
    internal class LinuxConfigPermissionsProvider : IAccountPermissionsProvider, IAccountPermissionsProvider<string>
    {
        #region Constant defines
        private const string RootPermissionsSection = "UsersPermission";

        private const string UsersRolesKey = "UsersRoles";

        private const string LinuxKey = "Linux";

        private const string UserNameKey = "Username";
        private const string RolesKey = "Roles";
        private const string GroupsKey = "Groups";
        private const string IsHiddenKey = "IsHidden";
        private const string IsEditableKey = "IsEditable";
        private const string TypeKey = "Type";
        #endregion

        private IConfigurationRoot _configProvider;

        private ILogger _logger = PlatformLogManager.GetDefaultLogger();


        /// <summary>
        /// Origin label taken from the enum member's name, so it reads Linux.
        /// </summary>
        public string ProviderOrigin { get; } = OriginType.Linux.ToString();

        public LinuxConfigPermissionsProvider(IConfigurationRoot configProvider)
        {
            _configProvider = configProvider;
        }

        public IEnumerable<MemberInfo> GetUsersPermissions()
        {
            List<MemberInfo> memberInfos = new ();

            // Colon-separated keys address nested configuration, so this reaches UsersRoles inside
            // UsersPermission. The null-conditional covers a null configuration root.
            var usersConfigSection = _configProvider?.GetSection($"{RootPermissionsSection}:{UsersRolesKey}");
            if (usersConfigSection is null || !usersConfigSection.Exists())
            {
                _logger.Warn($"Defaults users permissions was not configured.");
                return memberInfos;
            }

            foreach (var originConfigSection in usersConfigSection.GetChildren())
            {
                // Origins are matched with ordinal string equality, so only a child keyed exactly
                // Linux is read. Other origin children, such as VCenter, are skipped here.
                if (originConfigSection.Key == LinuxKey)
                {
                    foreach (var userSection in originConfigSection.GetChildren())
                    {
                        string name = userSection.GetValue<string>(UserNameKey);
                        // A missing Roles or Groups key has no children and gives an empty list,
                        // and blank entries are dropped. For example, Roles ["r1", ""] becomes
                        // ["r1"].
                        var roles = userSection.GetSection(RolesKey)?.GetChildren()?.Select(p => p.Value).Where(p => !string.IsNullOrEmpty(p))?.ToList() ?? Enumerable.Empty<string>();
                        var groups = userSection.GetSection(GroupsKey)?.GetChildren()?.Select(p => p.Value).Where(p => !string.IsNullOrEmpty(p))?.ToList() ?? Enumerable.Empty<string>();
                        // Defaults apply when a key is absent: not hidden, editable, and an Allow
                        // modifier. Every entry is treated as a local member.
                        bool isHidden = userSection.GetValue<bool>(IsHiddenKey, false);
                        bool isEditable = userSection.GetValue<bool>(IsEditableKey, true);
                        AccessModifiersType modificatorType = userSection.GetValue<AccessModifiersType>(TypeKey, AccessModifiersType.Allow);
                        MemberType memberType = MemberType.Local;

                        LogUserConfigSettings(name, roles, groups, isHidden, isEditable, modificatorType);
                        memberInfos.Add(CreateMemberInfo(name, roles, groups, memberType, isHidden, isEditable, modificatorType));
                    }
                }
            }

            return memberInfos;
        }

        private MemberInfo CreateMemberInfo(string name, IEnumerable<string> roles, IEnumerable<string> groups, MemberType memberType, bool isHidden, bool isEditable, AccessModifiersType modificatorType)
        {
            var roleMembers = ConvertRolesToMember(roles);
            var groupsMembers = ConvertGroupsToMember(groups);

            // Roles come first in the nested list, then groups. For roles ["r1"] and groups
            // ["g1"], MemberOf holds a Role named r1 followed by a Group named g1.
            var memberOf = roleMembers.Union(groupsMembers).ToList();

            // A missing user name becomes an empty string, so the record is still added.
            return new MemberInfo()
            {
                Name = name ?? string.Empty,
                Type = memberType,
                MemberOf = memberOf,
                IsHidden = isHidden,
                IsEditable = isEditable,
                ModificatorType = modificatorType
            };
        }

        private IEnumerable<MemberInfo> ConvertRolesToMember(IEnumerable<string> roles)
        {
            return roles.Select(role => new MemberInfo()
            {
                Name = role,
                Type = MemberType.Role
            });
        }

        private IEnumerable<MemberInfo> ConvertGroupsToMember(IEnumerable<string> groups)
        {
            return groups.Select(group => new MemberInfo()
            {
                Name = group,
                Type = MemberType.Group
            });
        }


        private void LogUserConfigSettings(string name, IEnumerable<string> roles, IEnumerable<string> groups, bool isHidden, bool isEditable, AccessModifiersType modificatorType)
        {
            // Only writes the parsed values to the log; it has no effect on the result.
            string parseResult = $"""

            Linux user permission config:
                -   name: {name}
                -   roles: {StringUtil.JoinFilter(", ", roles)}
                -   groups: {StringUtil.JoinFilter(", ", groups)}
                -   hiden: {isHidden}
                -   editable: {isEditable}
                -   modificatorType: {modificatorType.ToString()}

            """;
            _logger.Info(parseResult);
        }

    }
}
