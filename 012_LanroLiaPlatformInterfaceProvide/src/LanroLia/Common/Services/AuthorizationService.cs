/*
 * Implements sign-in on the platform account manager. Login either takes a given token or logs in
 * with name and password to get one, then resolves the user through WhoAmI in FindUserByToken. The
 * same token string fills both the access and the refresh token, so RenewJwtAsync passes whatever
 * the client holds to RenewJwt. Failures the account manager reports come back as a SignInContext
 * with a message or as null tokens. The async methods complete synchronously.
 */
using System.Linq;
using System.Threading.Tasks;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Authentication.Identity;
using LanroLia.Common.SignInManagement;
using LanroLia.Common.SignInManagement.Dto;
using UserManagement.DTO;

namespace LanroLia.Common.Services
{
    /// <summary>
    /// Sign-in over the platform account manager: a login gives a JWT, which also serves as the
    /// refresh token because the account manager renews a token from the current one.
    /// </summary>
    public class AuthorizationService : IAuthorizationService
    {
        private readonly IAccountManager _accountManager;
        private readonly IPlatformUserStore _userStore;

        public AuthorizationService(IAccountManager accountManager, IPlatformUserStore userStore)
        {
            _accountManager = accountManager;
            _userStore = userStore;
        }

        public SignInContext Login(LoginParams loginParams)
        {
            var token = loginParams.Token;
            // A token in the params skips the password check, but the WhoAmI lookup below still
            // verifies it.
            if (string.IsNullOrEmpty(token))
            {
                var status = _accountManager.Login(loginParams.Username, loginParams.Password, loginParams.Autologin);
                if (!status.IsSuccess)
                {
                    return new SignInContext(new AuthenticationContext(status.Message));
                }
                token = status.GetResult<string>(UserAccountManager.ParameterUserToken);
            }

            var user = FindUserByToken(token);
            if (user == null)
            {
                return new SignInContext(new AuthenticationContext("Invalid token."));
            }
            return new SignInContext(new AuthenticationContext(user), CreateTokens(token), user.SessionUid);
        }

        public Task<AuthTokens> RenewJwtAsync(string refreshToken)
        {
            var status = _accountManager.RenewJwt(refreshToken);
            // A failed renewal, or a success with no token, gives a completed task holding null
            // instead of a faulted one.
            var token = status.IsSuccess ? status.GetResult<string>(UserAccountManager.ParameterUserToken) : null;
            return System.Threading.Tasks.Task.FromResult(token == null ? null : CreateTokens(token));
        }

        public IUserIdentity GetUserIdentityByToken(string accessToken)
        {
            return FindUserByToken(accessToken);
        }

        public Task<bool> LogoutAsync(string token)
        {
            return System.Threading.Tasks.Task.FromResult(_accountManager.Logout(token).IsSuccess);
        }

        public DtoUserAccess FindUserByToken(string token)
        {
            var status = _accountManager.WhoAmI(token);
            // The user is read from the status under the key "DtoUser". A failed call and a
            // missing entry both give null.
            var user = status.IsSuccess ? status.GetResult<DtoUser>(nameof(DtoUser)) : null;
            if (user == null)
            {
                return null;
            }
            var identity = new DtoUserIdentity { Id = user.Id, Name = user.Name, AuthenticationType = user.AuthenticationType };
            // Only the id, name and authentication type are copied, and the two null arguments
            // leave those parts of the access record unset.
            return new DtoUserAccess(identity, null, user.DomainName, null);
        }

        public IQueryable<DtoUser> GetUsers()
        {
            return _userStore.Users;
        }

        private static AuthTokens CreateTokens(string token)
        {
            return new AuthTokens
            {
                AccessToken = new AuthToken { Value = token },
                RefreshToken = new AuthToken { Value = token }
            };
        }
    }
}
