/*
 * Access record for one user: identity, user details, whether it may be edited, the roles linked
 * to it and whether it has SSH access. UserAccessDataTableView derives from it and reads User and
 * RolesLinkedToUser for its table columns.
 */
using System.Runtime.Serialization;
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models.DataValidations;
using System.Collections.Generic;
using LanroLia.Common.Data.Model;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement
{
#pragma warning disable SA1600
    [DataContract]
    public class UserAccessData : ModelObject
    {
        [DataMember(Name = "userIdentity")]
        public UserIdentity UserIdentity { get; set; }

        [DataMember(Name = "user")]
        public User User { get; set; }

        [DataMember(Name = "isEditable")]
        public bool IsEditable { get; set; }

        /// <summary>
        /// Null when not set; UserAccessDataTableView.UserRoles then throws when read.
        /// </summary>
        [DataMember(Name = "rolesLinkedToUser")]
        public IEnumerable<AccessRole> RolesLinkedToUser { get; set; }

        [DataMember(Name = "hasSshAccess")]
        public bool HasSshAccess { get; set; }
    }
#pragma warning restore SA1600
}
