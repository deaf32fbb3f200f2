using RoleBasedAccessControlProvider.Models;
using System.Collections.Generic;
using UserManagement.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    /// <summary>
    /// Represents the user with access data.
    /// </summary>
    internal class UserAccessData
    {
        /// <summary>
        /// Same object as User, exposed through the identity interface for callers that only need
        /// Id, Name and OriginSystem.
        /// </summary>
        public IUserIdentity UserIdentity => User;
        public User User { get; }
        /// <summary>
        /// Get or set that the user or group is editable. Example: The user cannot be edited or deleted.
        /// </summary>
        public bool IsEditable { get; set; }
        /// <summary>
        /// Get or set the access modifiers value.
        /// </summary>
        public RoleBasedAccessControlProvider.AccessModifiersType ModifiersType { get; set; }
        /// <summary>
        /// Get or set the roles which directly linked to the user.
        /// </summary>
        public IEnumerable<AccessRole> RolesLinkedToUser { get; set; }
        /// <summary>
        /// Get or set the groups to which the user and his rules are related.
        /// </summary>
        public IEnumerable<IAccessGroup> Groups { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from the roles or groups.
        /// </summary>
        public bool HasSshAccess { get; set; }

        /// <summary>
        /// Collections are kept by reference and may be null; no copy or check is made.
        /// </summary>
        public UserAccessData(
            User user,
            IEnumerable<AccessRole> rolesLinkedToUser,
            IEnumerable<IAccessGroup> groups,
            bool isEditable,
            RoleBasedAccessControlProvider.AccessModifiersType modifiersType,
            bool hasSshAccess)
        {
            User = user;
            IsEditable = isEditable;
            ModifiersType = modifiersType;
            RolesLinkedToUser = rolesLinkedToUser;
            Groups = groups;
            HasSshAccess = hasSshAccess;
        }
    }
}
