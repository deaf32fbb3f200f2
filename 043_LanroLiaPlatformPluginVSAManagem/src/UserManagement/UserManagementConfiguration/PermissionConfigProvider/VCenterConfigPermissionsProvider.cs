/*
 * Reads default vCenter user permissions from configuration and turns each entry under
 * UsersPermission:UsersRoles:VCenter into a member record with exactly one role. Each entry's
 * name, role and hidden flag are read, logged and wrapped by CreateMemberInfo. A null
 * configuration or an absent section returns an empty list with a warning.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using NLog;
using RoleBasedAccessControlProvider;
using RoleBasedAccessControlProvider.PermissionConfigProvider;
using LanroLia.Common.Log;
using AccessControlProvider;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration.PermissionConfigProvider
{
    internal class VCenterConfigPermissionsProvider : IAccountPermissionsProvider, IAccountPermissionsProvider<string>
    {
        #region Constant defines
        private const string RootPermissionsSection = "UsersPermission";

        private const string UsersRolesKey = "UsersRoles";

        private const string VCenterKey = "VCenter";

        private const string UserNameKey = "Username";
        private const string RoleKey = "Role";
        private const string IsHiddenKey = "IsHidden";
        #endregion

        private IConfigurationRoot _configProvider;

        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        public string ProviderOrigin { get; } = OriginType.VCenter.ToString();

        public VCenterConfigPermissionsProvider(IConfigurationRoot configProvider)
        {
            _configProvider = configProvider;
        }

        public IEnumerable<MemberInfo> GetUsersPermissions()
        {
            List<MemberInfo> memberInfos = new ();

            // Unlike the Linux reader, this one puts the origin in the key path. Configuration key
            // lookup ignores case, so a VCenter child is found in any casing.
            var usersConfigSection = _configProvider?.GetSection($"{RootPermissionsSection}:{UsersRolesKey}:{VCenterKey}");
            if (usersConfigSection is null || !usersConfigSection.Exists())
            {
                _logger.Warn($"Defaults vCenter users permissions was not configured.");
                return memberInfos;
            }

            foreach (var config in usersConfigSection.GetChildren())
            {
                // A missing Username or Role key reads as null here and is replaced by an empty
                // string in CreateMemberInfo.
                string name = config.GetValue<string>(UserNameKey);
                string role = config.GetValue<string>(RoleKey);
                bool isHidden = config.GetValue<bool>(IsHiddenKey, false);
                // Each entry is a local member, and an absent IsHidden means visible.
                MemberType memberType = MemberType.Local;

                LogUserConfigSettings(name, role, isHidden);
                memberInfos.Add(CreateMemberInfo(name, role, memberType, isHidden));
            }

            return memberInfos;
        }

        private MemberInfo CreateMemberInfo(string name, string role, MemberType memberType, bool isHidden)
        {
            MemberInfo memberInfo = new MemberInfo();
            memberInfo.Name = name ?? string.Empty;
            memberInfo.Type = memberType;
            // A missing role still produces one role member, with an empty name. IsEditable and
            // ModificatorType are not assigned here, so they keep whatever MemberInfo starts them
            // at.
            memberInfo.MemberOf = new List<MemberInfo> { new MemberInfo() { Name = role ?? string.Empty, Type = MemberType.Role } };
            memberInfo.IsHidden = isHidden;

            return memberInfo;
        }


        private void LogUserConfigSettings(string name, string role, bool isHidden)
        {
            // Logging only; this text does not feed the result.
            string parseResult = $"""
            vCenter user permission config:
                -   name: {name}
                -   role: {role}
                -   hiden: {isHidden}
            """;

            _logger.Info(parseResult);
        }

    }
}
