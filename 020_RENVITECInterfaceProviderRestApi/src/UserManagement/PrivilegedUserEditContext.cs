/*
 * Request body for editing a user that adds role changes to the UserEditContext fields. Both role
 * lists are null when absent from the JSON, and nothing here checks for a role named in both.
 */
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement
{
#pragma warning disable SA1600
    [DataContract]
    public class PrivilegedUserEditContext : UserEditContext
    {
        [DataMember(Name = "rolesToInclude")]
        public IEnumerable<RoleType> RolesToInclude { get; set; }
        [DataMember(Name = "rolesToExclude")]
        public IEnumerable<RoleType> RolesToExclude { get; set; }
    }
#pragma warning restore SA1600
}
