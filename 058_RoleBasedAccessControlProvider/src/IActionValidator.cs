namespace RoleBasedAccessControlProvider
{
    /// <summary>
    /// Refuses (by throwing) an edit or a removal of a registered member.
    /// </summary>
    public interface IActionValidator
    {
        void ValidateUserRemoving(DtoMemberRole user);
        void ValidateUserEditing(DtoMemberRole user);
    }
}
