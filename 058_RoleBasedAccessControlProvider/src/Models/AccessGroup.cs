/*
 * Exposes access groups read-only through IAccessGroup and settably through AccessGroup, whose
 * equality rests on Id alone.
 */
using System.Collections.Generic;

namespace RoleBasedAccessControlProvider.Models
{
    public interface IAccessGroup
    {
        string Id { get; }
        string Name { get; }
        string Description { get; }
        bool IsEditable { get; }
        IEnumerable<AccessRole> Roles { get; }
    }

    public class AccessGroup : IAccessGroup
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsEditable { get; set; }
        public IEnumerable<AccessRole> Roles { get; set; }

        /// <summary>
        /// The same Id means equal whatever the names or roles are; two null Ids also count as
        /// equal.
        /// </summary>
        public override bool Equals(object obj) => obj is IAccessGroup group && group.Id == Id;

        /// <summary>
        /// Hashes Id only, matching Equals; a null Id hashes to 0.
        /// </summary>
        public override int GetHashCode() => Id?.GetHashCode() ?? 0;

        public override string ToString() => Name;
    }
}
