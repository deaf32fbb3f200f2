/*
 * Holds a command's request to access named resources and defines equality on owner id and command
 * name only, with a hash code built from the same two fields.
 */
using System;

namespace LanroLia.Core.Common.Authorization.DTO
{
    public class DtoCommandResourceDescription
    {
        public string RecourceOwnerId { get; set; }
        public string CommandName { get; set; }
        public string[] ResourceNames { get; set; }
        public bool RequestModifyMode { get; set; }

        public override int GetHashCode()
        {
            return HashCode.Combine(RecourceOwnerId, CommandName);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as DtoCommandResourceDescription);
        }

        public bool Equals(DtoCommandResourceDescription other)
        {
            // Resource names and modify mode are ignored, so descriptions differing only there are
            // equal.
            return other != null && other.RecourceOwnerId == RecourceOwnerId && other.CommandName == CommandName;
        }
    }
}
