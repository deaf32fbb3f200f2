/*
 * Builds default group definitions from the configuration section UsersPermission:DefaultGroups.
 * GetGroupRoles reads each child of that section as one group and collects its GroupName, its
 * non-empty Roles values and its IsEditable flag. It logs these values and turns each group into a
 * MemberInfo of type VsaGroup. That MemberInfo's MemberOf lists each role as a VsaGroupRole
 * member.
 */
using Microsoft.Extensions.Configuration;
using NLog;
using RoleBasedAccessControlProvider;
using LanroLia.Common.Log;
using System.Collections.Generic;
using System.Linq;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    /// <inheritdoc cref="IDefaultGroupsProvider"/>
    /// <remarks> It uses the <see cref="IConfigurationRoot"/> provider to get the configuration. </remarks>
    internal class AppConfigDefaultGroupsProvider : IDefaultGroupsProvider
    {
        private IConfigurationRoot _configProvider;
        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        private const string RootPermissionsSection = "UsersPermission";
        private const string DefaultGroupsKey = "DefaultGroups";
        private const string GroupNameKey = "GroupName";
        private const string RolesKey = "Roles";
        private const string IsEditableKey = "IsEditable";

        public AppConfigDefaultGroupsProvider(IConfigurationRoot configProvider)
        {
            _configProvider = configProvider;
        }

        public IEnumerable<MemberInfo> GetGroupRoles()
        {
            List<MemberInfo> result = new List<MemberInfo>();

            // A null configuration root gives a null section here, so both a missing root and an
            // absent section lead to the warning and an empty list.
            IConfigurationSection configSection = _configProvider?.GetSection($"{RootPermissionsSection}:{DefaultGroupsKey}");
            if (configSection == null || !configSection.Exists())
            {
                _logger.Warn($"Defaults groups was not configured.");
                return result;
            }

            // Example: a child with GroupName docker, Roles [console_user] and no IsEditable
            // becomes a MemberInfo named docker of type VsaGroup. It is editable and not hidden,
            // and has one VsaGroupRole member, console_user.
            foreach (IConfigurationSection config in configSection.GetChildren())
            {
                string name = config.GetValue<string>(GroupNameKey);
                // Null or empty role entries are dropped, so Roles ["console_user", ""] yields
                // only console_user.
                IEnumerable<string> roles = config.GetSection(RolesKey)
                    ?.GetChildren()
                    ?.Select(p => p.Value)
                    ?.Where(p => !string.IsNullOrEmpty(p))
                    ?.ToList();
                roles = roles ?? Enumerable.Empty<string>();
                // When the IsEditable key is missing, the group is treated as editable.
                bool isEditable = config.GetValue<bool>(IsEditableKey, defaultValue: true);
                MemberType type = MemberType.VsaGroup;

                LogUserConfigSettings(name, roles, isEditable);

                result.Add(CreateMemberInfo(name, roles, type, isEditable));
            }

            return result;
        }

        /// <summary>
        /// A missing GroupName becomes an empty name rather than null. IsHidden is always false for
        /// groups built here.
        /// </summary>
        private MemberInfo CreateMemberInfo(string name, IEnumerable<string> roles, MemberType memberType, bool isEditable)
        {
            return new MemberInfo()
            {
                Name = name ?? string.Empty,
                Type = memberType,
                MemberOf = roles.Select(role => new MemberInfo() { Name = role, Type = MemberType.VsaGroupRole }).ToList(),
                IsHidden = false,
                IsEditable = isEditable
            };
        }

        private void LogUserConfigSettings(string name, IEnumerable<string> roles, bool isEditable)
        {
            _logger.Info(
                $"\n" +
                $"Default groups config:\n" +
                $"    -   name: {name}\n" +
                $"    -   roles: {string.Join(",", roles)}\n" +
                $"    -   editable: {isEditable}\n" +
                $"");
        }
    }
}
