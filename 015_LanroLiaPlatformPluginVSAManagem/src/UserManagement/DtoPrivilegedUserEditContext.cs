/*
 * Extends a user edit request with DtoRoleType roles to include and exclude; both lists start
 * null.
 */
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    public class DtoPrivilegedUserEditContext : DtoUserEditContext
    {
        public IEnumerable<AccessManagement.DtoRoleType> RolesToInclude { get; set; }
        public IEnumerable<AccessManagement.DtoRoleType> RolesToExclude { get; set; }
    }
}
