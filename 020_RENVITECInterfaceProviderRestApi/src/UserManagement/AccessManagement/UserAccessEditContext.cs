/*
 * Describes a request that grants and revokes roles for one user in a single call. The generic
 * form leaves the role type open, and the non-generic subclass fixes it to RoleType.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement
{
#pragma warning disable SA1600
    /// <summary>
    /// Role changes for one user, grant and revoke lists in one request.
    /// </summary>
    [DataContract]
    public class UserAccessEditContext<T>
    {
        [DataMember(Name = "user")]
        public UserIdentity User { get; set; }

        [DataMember(Name = "rolesToInclude")]
        public IEnumerable<T> RolesToInclude { get; set; }

        /// <summary>
        /// Either list may be missing and stay null, and nothing here checks it against
        /// RolesToInclude.
        /// </summary>
        [DataMember(Name = "rolesToExclude")]
        public IEnumerable<T> RolesToExclude { get; set; }
    }

    [DataContract]
    public class UserAccessEditContext : UserAccessEditContext<RoleType> { }
#pragma warning restore SA1600
}
