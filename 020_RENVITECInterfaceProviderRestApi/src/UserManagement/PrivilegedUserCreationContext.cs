/*
 * Request body for creating a privileged user: the account's creation data plus the roles to grant
 * it. Either property is null when the JSON omits it.
 */
using LanroLia.Platform.InterfaceProvider.VSAManagement.Models.DataValidations;
using System;
using System.Collections.Generic;
using RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement.AccessManagement;
using System.Runtime.Serialization;

namespace RENVITEC.InterfaceProvider.Rest.Api.Models.UserManagement
{
#pragma warning disable SA1600
    [Serializable]
    [DataContract]
    public class PrivilegedUserCreationContext
    {
        [DataMember(Name = "account")]
        public UserCreationContext AccountCreationContext { get; set; }

        [DataMember(Name = "rolesToInclude")]
        public IEnumerable<RoleType> RolesToInclude { get; set; }
    }
#pragma warning restore SA1600
}
