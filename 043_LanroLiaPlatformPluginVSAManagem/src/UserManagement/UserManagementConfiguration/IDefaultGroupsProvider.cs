/*
 * Supplies the default group role entries as RoleBasedAccessControlProvider MemberInfo items.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.UserManagementConfiguration
{
    internal interface IDefaultGroupsProvider
    {
        IEnumerable<RoleBasedAccessControlProvider.MemberInfo> GetGroupRoles();
    }
}
