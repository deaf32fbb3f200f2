namespace RoleBasedAccessControlProvider.AccountResolver
{
    /// <summary>
    /// Finds the users of one account system by name.
    /// </summary>
    public interface IUserDataProvider
    {
        string OriginSystem { get; }

        /// <summary>
        /// Null when the account system has no such user.
        /// </summary>
        UserIdentity GetUserIdentityByName(string name);
    }
}
