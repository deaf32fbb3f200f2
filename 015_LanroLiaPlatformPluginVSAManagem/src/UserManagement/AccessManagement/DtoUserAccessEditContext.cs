/*
 * Changes a user's roles on a node by listing roles to include and exclude; the non-generic form
 * uses DtoRoleType.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement
{
    public class DtoUserAccessEditContext<T>
    {
        public DtoUserNodeIdentity User { get; set; }
        public IEnumerable<T> RolesToInclude { get; set; }
        public IEnumerable<T> RolesToExclude { get; set; }
    }

    public class DtoUserAccessEditContext : DtoUserAccessEditContext<DtoRoleType>
    {
    }
}
