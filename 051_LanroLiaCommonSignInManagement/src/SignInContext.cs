/*
 * Carries the result of a login. AuthenticationContext uses its constructor to tell success from
 * failure: the one taking an error message leaves Successfully false and UserContext null, and the
 * one taking a user sets Successfully true and leaves ErrorMessage null. SignInContext adds
 * optional tokens and a session id, and both are null when they are not given.
 */
using UserManagement.DTO;

namespace LanroLia.Common.SignInManagement
{
    /// <summary>
    /// The outcome of a login: whether the user was authenticated, and the tokens and session when so.
    /// </summary>
    public class SignInContext
    {
        /// <summary>
        /// Tokens and session id default to null, as they are for a failed authentication.
        /// </summary>
        public SignInContext(AuthenticationContext authenticationContext, AuthTokens authTokens = null, string sessionUid = null)
        {
            AuthenticationContext = authenticationContext;
            AuthTokens = authTokens;
            SessionUid = sessionUid;
        }

        public AuthenticationContext AuthenticationContext { get; }
        public AuthTokens AuthTokens { get; }
        public string SessionUid { get; }
    }

    public class AuthenticationContext
    {
        /// <summary>
        /// A failed authentication.
        /// </summary>
        public AuthenticationContext(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public AuthenticationContext(IUserIdentity userContext)
        {
            UserContext = userContext;
            // Only this constructor sets Successfully, so a context carries either a user or an
            // error message, never both.
            Successfully = true;
        }

        public bool Successfully { get; }
        public IUserIdentity UserContext { get; }
        public string ErrorMessage { get; }
    }

    public class AuthTokens
    {
        public AuthToken AccessToken { get; set; }
        public AuthToken RefreshToken { get; set; }
    }

    public class AuthToken
    {
        public string Value { get; set; }
        /// <summary>
        /// Together with Value, it tells when the token expires.
        /// </summary>
        public System.DateTime ValidTo { get; set; }
    }
}
