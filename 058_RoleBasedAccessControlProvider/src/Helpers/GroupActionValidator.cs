using System;

namespace RoleBasedAccessControlProvider.Helpers
{
    /// <summary>
    /// Refuses to edit or remove a group that is not editable.
    /// </summary>
    public class GroupActionValidator : IActionValidator
    {
        public void ValidateUserRemoving(DtoMemberRole group)
        {
            if (!group.IsEditable)
                throw new InvalidOperationException($"The group '{group.MemberName}' cannot be removed.");
        }

        public void ValidateUserEditing(DtoMemberRole group)
        {
            if (!group.IsEditable)
                throw new InvalidOperationException($"The group '{group.MemberName}' cannot be edited.");
        }
    }
}
