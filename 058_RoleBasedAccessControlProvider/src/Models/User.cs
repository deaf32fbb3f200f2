using System.Collections.Generic;
using System.Linq;
using UserManagement.DTO;

namespace RoleBasedAccessControlProvider.Models
{
    /// <summary>
    /// A registered user with its access: the roles linked to it directly, and through its groups.
    /// </summary>
    public class User : IUserIdentity<string>
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string OriginSystem { get; set; }
        public bool IsEditable { get; set; }
        public AccessModifiersType AccessModifiersType { get; set; }
        public IEnumerable<AccessRole> RolesLinkedToUser { get; set; } = Enumerable.Empty<AccessRole>();
        public IEnumerable<IAccessGroup> Groups { get; set; } = Enumerable.Empty<IAccessGroup>();

        /// <summary>
        /// Roles linked to the user and those of its groups, each once.
        /// </summary>
        public IEnumerable<AccessRole> AllRoles => RolesLinkedToUser.Concat(Groups.SelectMany(g => g.Roles))
            .GroupBy(r => r.Role).Select(g => g.First()).ToList();

        public IEnumerable<Permissions> Permissions => AllRoles.SelectMany(r => r.Permissions).ToList();
    }
}
