/*
 * Holds what CreateToken(SessionInfo) turns into a token: user and session ids, the authentication
 * method and the lifetime in minutes.
 */
namespace TokenManagement
{
    public class SessionInfo
    {
        public string SessionUid { get; }
        public string UserUid { get; }
        public double SessionTimeInMinutes { get; }
        /// <summary>
        /// This is a public field rather than a read-only property, so it can change after
        /// construction.
        /// </summary>
        public string AuthenticationMethod;


        public SessionInfo(string sessionUid, string userUid, double sessionTimeInMinutes, string authenticationMethod)
        {
            SessionUid = sessionUid;
            UserUid = userUid;
            SessionTimeInMinutes = sessionTimeInMinutes;
            AuthenticationMethod = authenticationMethod;
        }
    }
}
