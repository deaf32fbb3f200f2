namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    /// <summary>
    /// Changes to the user UserIdentity; null members stay unchanged.
    /// </summary>
    public class DtoUserEditContext
    {
        public DtoUserNodeIdentity UserIdentity { get; set; }

        public string Username { get; set; }

        public string NewPassword { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        public string OriginSystem { get; set; }

        public bool EditInteractiveUser { get; set; }
    }
}
