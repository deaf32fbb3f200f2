/*
 * Pairs a role with its Permissions list. The generic form lets RoleName be any type, and
 * AccessRole fixes it to RoleType, whose JSON names come from its EnumMember values. The JSON
 * field name is the plural "roleNames".
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement
{
#pragma warning disable SA1600
    [DataContract]
    public class AccessRole<T>
    {
        [DataMember(Name = "roleNames")]
        public T RoleName { get; set; }

        [DataMember(Name = "permissions")]
        public IEnumerable<Permissions> Permissions { get; set; }
    }

    [DataContract]
    public class AccessRole : AccessRole<RoleType> {}
#pragma warning restore SA1600
}
