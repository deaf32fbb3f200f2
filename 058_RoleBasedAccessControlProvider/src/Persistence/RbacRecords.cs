using System.Collections.Generic;

namespace RoleBasedAccessControlProvider.Persistence.EntityFramework
{
    /// <summary>
    /// A registered user's access.
    /// </summary>
    public class DtoRbacUser
    {
        public string Uid { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string OriginSystem { get; set; }
        public List<RoleType> Roles { get; set; } = new List<RoleType>();
        public List<string> GroupIds { get; set; } = new List<string>();
        public bool IsEditable { get; set; }
        public AccessModifiersType ModifiersType { get; set; }
    }

    /// <summary>
    /// An access group; Uid is the group id.
    /// </summary>
    public class DtoRbacGroup
    {
        public string Uid { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<RoleType> Roles { get; set; } = new List<RoleType>();
        public bool IsEditable { get; set; }
    }

    /// <summary>
    /// All users and groups, kept as one JSON data container of the platform persist storage.
    /// </summary>
    public class RbacState
    {
        public const string ContainerUid = "RoleBasedAccessControlProvider";

        public List<DtoRbacUser> Users { get; set; } = new List<DtoRbacUser>();
        public List<DtoRbacGroup> Groups { get; set; } = new List<DtoRbacGroup>();
    }
}
