/*
 * Presents a UserAccessData as a table row by copying another instance's values and adding flat
 * columns read from User and the linked roles. Those columns are computed at serialization time
 * from the copied references, so a null User or RolesLinkedToUser fails then, not in the
 * constructor.
 */
using RENVITEC.InterfaceProvider.Rest.Api.Models.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.TableViewAdapters
{
#pragma warning disable SA1600

    [DataContract]
    [ElementKey]
    public class UserAccessDataTableView : UserAccessData
    {

        [VisibleMember(Strings.IDS_USER_NAME)]
        [DataMember(Name = "username", Order = 0)]
        public string Username => User.Name;

        [VisibleMember(Strings.IDS_FULLUSERNAME_NAME)]
        [DataMember(Name = "fullName", Order = 2)]
        public string UserFullName => User.FullName;

        [VisibleMember(Strings.IDS_USER_EMAIL)]
        [DataMember(Name = "userEmail", Order = 3)]
        public string UserEmail => User.Email;

        [DataMember(Name = "userRoles", Order = 4)]
        [VisibleMember(Strings.IDS_USER_ROLES)]
        public IEnumerable<RoleType> UserRoles => GetUserRoles();

        private IEnumerable<RoleType> GetUserRoles()
        {
            // Returns a lazy projection re-run on each enumeration; Select throws
            // ArgumentNullException immediately when RolesLinkedToUser is null.
            return RolesLinkedToUser.Select(p => p.RoleName);
        }

        /// <summary>
        /// Copies five properties by reference; the base is built through its parameterless
        /// constructor.
        /// </summary>
        public UserAccessDataTableView(UserAccessData user)
        {
            UserIdentity = user.UserIdentity;
            User = user.User;
            RolesLinkedToUser = user.RolesLinkedToUser;
            IsEditable = user.IsEditable;
            HasSshAccess = user.HasSshAccess;
        }
    }
#pragma warning restore SA1600
}
