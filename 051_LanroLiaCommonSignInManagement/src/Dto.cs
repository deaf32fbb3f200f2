using UserManagement.DTO;

namespace LanroLia.Common.SignInManagement.Dto
{
    public class LoginParams
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// The account system the user belongs to ("windows", "linux" or an external one).
        /// </summary>
        public string OriginSystem { get; set; }
        public bool Autologin { get; set; }
        public object SSOData { get; set; }
    }

    /// <summary>
    /// The user of a token and the session it belongs to.
    /// </summary>
    public class UserSessionContext
    {
        public IUserIdentity User { get; set; }
        public string SessionUid { get; set; }
    }
}
