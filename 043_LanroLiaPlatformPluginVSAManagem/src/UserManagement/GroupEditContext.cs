using System.Collections.Generic;
using System.Runtime.Serialization;

using RoleBasedAccessControlProvider;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    /// <summary>
    /// Group changes sent by a client. Role lists are deltas that add or remove roles, not a full
    /// replacement.
    /// </summary>
    public class GroupEditContext
    {
        /// <summary>
        /// Group name to change
        /// </summary>
        [DataMember(Name = "groupName")]
        public string GroupName { get; set; }

        /// <summary>
        /// Defaults to empty, unlike the other fields, which stay null when not sent.
        /// </summary>
        [DataMember(Name = "groupId")]
        public string GroupId { get; set; } = string.Empty;

        /// <summary>
        /// Group description to change
        /// </summary>
        [DataMember(Name = "description")]
        public string Description { get; set; }

        /// <summary>
        /// New set of roles to include into the group
        /// </summary>
        [DataMember(Name = "rolesToInclude")]
        public IEnumerable<RoleType> RolesToInclude { get; set; }

        /// <summary>
        /// New set of roles to exclude from the group
        /// </summary>
        [DataMember(Name = "rolesToExclude")]
        public IEnumerable<RoleType> RolesToExclude { get; set; }
    }
}
