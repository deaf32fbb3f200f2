/*
 * Plain set of fields that carries the data for registering a user: name, roles, group ids,
 * editable flag, origin system and access modifiers.
 */
using RoleBasedAccessControlProvider;
using LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement.AccessManagement;
using System.Collections.Generic;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement.Params
{
    public class RegisterUserParams
    {
        public string UserName = string.Empty;
        /// <summary>
        /// RoleNames and GroupsIds start as null, while the two strings start empty, so readers
        /// must check these collections for null.
        /// </summary>
        public IEnumerable<DtoRoleType> RoleNames;
        public IEnumerable<string> GroupsIds;
        public bool IsEditable;
        public string OriginSystem = string.Empty;
        public RoleBasedAccessControlProvider.AccessModifiersType ModifiersType;
    }
}
