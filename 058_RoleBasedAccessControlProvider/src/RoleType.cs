namespace RoleBasedAccessControlProvider
{
    /// <summary>
    /// The roles a user or a group can hold. Names and numbers are those of the plugin's DtoRoleType,
    /// so the two map into each other by name or by value.
    /// </summary>
    public enum RoleType
    {
        GlobalAdministrator = 0,
        ConsoleUser,
        CylenoService,
    }
}
