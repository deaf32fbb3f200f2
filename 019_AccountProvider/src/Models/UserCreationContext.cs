namespace AccountProvider.Models
{
    /// <summary>
    /// What an account provider needs to create a user.
    /// </summary>
    public class UserCreationContext
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string OriginSystem { get; set; }

        public string FullName { get; set; }

        public string Email { get; set; }
    }
}
