/*
 * Pairs a resource name with the access modes granted on it; roles combine such entries, and the
 * text form lists the modes joined by "|".
 */
using System.Collections.Generic;

namespace RoleBasedAccessControlProvider.Models
{
    public enum AccessType
    {
        None = 0,
        Read = 1,
        Write = 2,
        ReadWrite = 3,
        Configure = 4,
        Full = 5,
        All = 6,
    }

    /// <summary>
    /// The access modes granted on one resource ("*" stands for every resource).
    /// </summary>
    public class Permissions
    {
        public const string AnyResource = "*";

        public string ResourceName { get; set; }
        public IEnumerable<AccessType> AccessModes { get; set; }

        public Permissions(string resourceName, params AccessType[] accessModes)
        {
            ResourceName = resourceName;
            // The params array is kept as passed, so a call with no modes gives an empty list.
            AccessModes = accessModes;
        }

        /// <summary>
        /// For example, ("storage", Read, Write) prints "storage: Read|Write".
        /// </summary>
        public override string ToString() => $"{ResourceName}: {string.Join("|", AccessModes)}";
    }
}
