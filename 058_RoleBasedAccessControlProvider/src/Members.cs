using System.Collections.Generic;

namespace RoleBasedAccessControlProvider
{
    /// <summary>
    /// Kind of a member in a preconfigured permissions entry.
    /// </summary>
    public enum MemberType
    {
        Local,
        Role,
        Group,
        VsaGroup,
        VsaGroupRole,
    }

    /// <summary>
    /// Action about to be made on a registered member; validators may refuse it.
    /// </summary>
    public enum MemberActionType
    {
        Edit,
        Remove,
    }

    /// <summary>
    /// A preconfigured member (user, group or role) and what it is a member of.
    /// </summary>
    public class MemberInfo
    {
        public string Name { get; set; }
        public MemberType Type { get; set; }
        public List<MemberInfo> MemberOf { get; set; } = new List<MemberInfo>();
        public bool IsHidden { get; set; }
        public bool IsEditable { get; set; } = true;
        public AccessModifiersType ModificatorType { get; set; }
    }

    /// <summary>
    /// The registered member an action is validated for.
    /// </summary>
    public class DtoMemberRole
    {
        public string InternalMemberId { get; set; }
        public string MemberName { get; set; }
        public string OriginSystem { get; set; }
        public MemberType MemberType { get; set; }
        public bool IsEditable { get; set; }
        public AccessModifiersType ModifiersType { get; set; }
        public IEnumerable<RoleType> Roles { get; set; }
    }
}
