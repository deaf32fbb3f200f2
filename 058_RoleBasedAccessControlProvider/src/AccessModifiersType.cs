namespace RoleBasedAccessControlProvider
{
    /// <summary>
    /// How far a registered user's access may be changed, and by whom.
    /// </summary>
    public enum AccessModifiersType
    {
        None = 0,
        Allow,
        Own,
        NoChangesAllowed,
    }
}
