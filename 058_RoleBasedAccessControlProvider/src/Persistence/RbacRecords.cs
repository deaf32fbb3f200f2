using System.Collections.Generic;
using System.Runtime.Serialization;
using LanroLia.DTO;

namespace RoleBasedAccessControlProvider.Persistence.EntityFramework
{
    /// <summary>
    /// A registered user's access as kept in the platform persist storage.
    /// </summary>
    [DataContract]
    public class DtoRbacUser : DtoBase
    {
        [DataMember] public string UserId { get; set; }
        [DataMember] public string Name { get; set; }
        [DataMember] public string OriginSystem { get; set; }
        [DataMember] public List<RoleType> Roles { get; set; } = new List<RoleType>();
        [DataMember] public List<string> GroupIds { get; set; } = new List<string>();
        [DataMember] public bool IsEditable { get; set; }
        [DataMember] public AccessModifiersType ModifiersType { get; set; }
    }

    /// <summary>
    /// An access group as kept in the platform persist storage; Uid is the group id.
    /// </summary>
    [DataContract]
    public class DtoRbacGroup : DtoBase
    {
        [DataMember] public string Name { get; set; }
        [DataMember] public string Description { get; set; }
        [DataMember] public List<RoleType> Roles { get; set; } = new List<RoleType>();
        [DataMember] public bool IsEditable { get; set; }
    }
}
