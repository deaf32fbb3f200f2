namespace RoleBasedAccessControlProvider
{
    /// <summary>
    /// How far a registered user's access may be changed, and by whom. A user registered on this node without
    /// another type (None) is the node's own (Own); the values line up with DtoAccessModifiersType (Regular,
    /// Internal, VCenter).
    /// </summary>
    public enum AccessModifiersType
    {
        None = 0,
        Allow = 1,
        Own = None,
        NoChangesAllowed = 2,
    }
}
