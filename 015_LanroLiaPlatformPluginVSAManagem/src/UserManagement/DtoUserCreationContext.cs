namespace LanroLia.Platform.Plugin.VSAManagement.DTO.UserManagement
{
    /// <summary>
    /// A new user account on the node NodeId.
    /// </summary>
    public class DtoUserCreationContext
    {
        public string NodeId { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }

        public string OriginSystem { get; set; }

        public bool CreateInteractiveUser { get; set; }
    }
}
