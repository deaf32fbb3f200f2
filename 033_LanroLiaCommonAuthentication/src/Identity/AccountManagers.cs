/*
 * Two account managers log users in and renew JWTs on top of a shared UserAccountManager base. A
 * login checks the credentials, creates a session in IUserSessionManager, and issues a token
 * through ITokenManager that is bound to the session and user ids. Renewal needs the token to be
 * in the manager's issued list and its claims to match a live session, and it then issues a new
 * token. PamAccountManager checks passwords against ISystemAccountProvider and registers users in
 * a runtime store. PlatformAccountManager checks them through the ASP.NET Core Identity
 * SignInManager against an IPlatformUserStore.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using LanroLia.Common.Authentication.AccountProviders;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Authentication.Identity.Stores;
using LanroLia.Common.Authentication.SessionManagement;
using LanroLia.Common.Authentication.Token;
using LanroLia.Common.Configuration;
using LanroLia.Common.DTO;
using System;

namespace LanroLia.Common.Authentication.Identity
{
    /// <summary>
    /// Event payload that carries the DtoUser affected by an account change.
    /// </summary>
    public class UserAccountEventArgs : EventArgs
    {
        public readonly DtoUser UserInfo;
        public UserAccountEventArgs(DtoUser user)
        {
            UserInfo = user;
        }
    }

    /// <summary>
    /// Account manager that authenticates against the system account provider and then registers or
    /// updates the user in its own runtime store.
    /// </summary>
    public class PamAccountManager : UserAccountManager
    {
        public const string ParameterNameIsFirstLogin = "IsFirstLogin";
        public const string ParameterNameDtoUser = "DtoUser";

        private ISystemAccountProvider _systemAccountProvider;

        /// <summary>
        /// Does nothing and leaves _isInitialized false. The IPlatformConfiguration overload must
        /// run before Login or RenewJwt, or they throw.
        /// </summary>
        public override IAccountManager Initialize(IServiceProvider services)
        {
            return this;
        }

        public IAccountManager Initialize(IPlatformConfiguration cfg)
        {
            _logger.Info("Initializing");

            _tokenManager = cfg.GetServiceInstance<ITokenManager>();
            _systemAccountProvider = cfg.GetServiceInstance<ISystemAccountProvider>();
            // Subscribing here means every password change reported by the provider drops all of
            // that user's sessions; see the handler below.
            _systemAccountProvider.UserPasswordUpdated += _systemAccountProvider_UserPasswordUpdated;
            _sessionManager = cfg.GetServiceInstance<IUserSessionManager>();
            // A new, empty runtime store is created on each call, so users registered before a
            // repeated Initialize are no longer found by this manager.
            _userStore = new UserRuntimeStore();

            _isInitialized = true;

            _logger.Info("Initialize complete");
            return this;
        }

        /// <summary>
        /// Flow: system authentication, then register or update the user in the store, then copy
        /// the provider's authentication type onto the stored user, then create a session, then
        /// issue a token. Failures return a status and do not throw; only a missing initialization
        /// throws.
        /// </summary>
        public override DtoStatus Login(string username, string password, bool autologin = false)
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("Pam account manager isn't initialized");
            }

            // Аутентификация через системную БД пользователей:
            var sysUser = _systemAccountProvider.AuthenticateUser(username, password, out var error);
            if (sysUser == null)
            {
                return DtoStatus.InvalidParameter($"Authentication failed: " + error);
            }

            // The supplied password and the system user id go to the base class registration. The
            // resulting DtoUser is read back from the status, and a null result is treated as
            // failure.
            var updateResult = RegisterUserOrUpdate(sysUser.Name, password, sysUser.Id, true);

            if (!updateResult.IsSuccess)
            {
                _logger?.Warn($"Failed to register user [Name:'{sysUser.UserName}']. Error ('{updateResult.Message}')");
                return DtoStatus.GeneralError($"Failed to register user '{sysUser.UserName}'. Error ('{updateResult.Message}')");
            }

            var userInfo = updateResult.GetResult<DtoUser>(null);
            if (userInfo == null)
            {
                return DtoStatus.GeneralError($"Failed to register user '{sysUser.UserName}'");
            }
            userInfo.AuthenticationType = sysUser.AuthenticationType;

            // The session has to exist before the token, because the token embeds its SessionUid.
            // Passing autologin through to CreateNewToken selects the generator's long lifetime
            // (30 days by default) in place of the short one (30 minutes).
            var session = _sessionManager.CreateNewSession(userInfo.Uid);
            var token = _tokenManager.CreateNewToken(session.SessionUid, session.UserUid, autologin);

            _logger?.Info($"User is logged in [Name:'{sysUser.Name}'].");

            return DtoStatus.Successed(token);
        }

        /// <summary>
        /// A token is renewed only if it is still in the token manager's issued list, its session
        /// id and user id match a live session, and the user is still in this manager's store.
        /// </summary>
        public override DtoStatus RenewJwt(string token)
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("PamAccountManager isn't initialized");
            }

            if (string.IsNullOrEmpty(token) || !_tokenManager.CheckTokenExists(token))
            {
                return DtoStatus.InvalidParameter("Failed to renew token. Invalid token.");
            }

            var tokenClaims = _tokenManager.ReadTokenClaims(token);
            if (!_sessionManager.ValidateSession(tokenClaims.SessionId, tokenClaims.UserId))
            {
                return DtoStatus.InvalidParameter("Failed to renew token. Invalid token.");
            }

            var userInfo = base.FindUserById(tokenClaims.UserId);
            if (userInfo == null)
            {
                _logger?.Error($"User is not logged in [Name:'{tokenClaims.UserId}'].");
                return DtoStatus.InvalidParameter($"User '{tokenClaims.UserId}' is not logged in.");
            }

            // RenewToken issues a new token with the same session, user and lifetime span. The old
            // token is not revoked here and stays in the issued list until it expires.
            var newToken = _tokenManager.RenewToken(token);
            _logger?.Info($"User '{userInfo.Name}' logged in.");

            return DtoStatus.Successed().AddResult(ParameterUserToken, newToken);
        }

        /// <summary>
        /// PAM users exist in the runtime store only because Login registered them, so logging out
        /// removes them from it again.
        /// </summary>
        protected override void OnLogout(DtoUser user)
        {
            DeleteUser(user);
        }

        private void RaiseUserAddedEvent(DtoUser user)
        {
            RaiseUserAddedEvent(this, user);
        }


        /// <summary>
        /// Removing the sessions is enough to invalidate the user's outstanding tokens: they stay
        /// in the issued list, but session lookups for them now fail during validation and renewal.
        /// </summary>
        private void _systemAccountProvider_UserPasswordUpdated(object sender, DtoUser e)
        {
            _sessionManager.RemoveUserSessions(e.Uid);
            _logger.Info($"User password has been updated [Name:'{e.UserName}',ID:'{e.Uid}']. All user sessions have been removed.");
        }
    }

    /// <summary>
    /// Account manager that verifies passwords with the ASP.NET Core Identity SignInManager against
    /// the platform user store.
    /// </summary>
    public class PlatformAccountManager : UserAccountManager
    {
        private SignInManager<DtoUser> _signInManager;

        /// <summary>
        /// Only this overload sets _signInManager and only the configuration overload sets
        /// _isInitialized, so Login needs both of them called.
        /// </summary>
        public override IAccountManager Initialize(IServiceProvider services)
        {
            _signInManager = services.GetService<SignInManager<DtoUser>>();
            return this;
        }

        public IAccountManager Initialize(IPlatformConfiguration cfg)
        {
            _tokenManager = cfg.GetServiceInstance<ITokenManager>();
            _sessionManager = cfg.GetServiceInstance<IUserSessionManager>();
            _userStore = cfg.GetServiceInstance<IPlatformUserStore>();

            _isInitialized = true;

            return this;
        }

        public override DtoStatus Login(string username, string password, bool autologin = false)
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException("ApplianceManager isn't initialized");
            }            

            // The user must first be found in the store by name, because the session is created
            // from the stored user's Uid.
            var userInfo = FindUserByName(username);
            if (userInfo == null)
            {
                _logger?.Warn($"Failed to login user [Name:'{username}'].");
                return DtoStatus.InvalidParameter($"User '{username}' failed to login.");
            }

            // Blocks on the async sign-in. The two false arguments mean a non-persistent sign-in
            // and no lockout on failure.
            var signInResult = _signInManager?.PasswordSignInAsync(username, password, false, false).Result;
            if (! signInResult.Succeeded)
            {
                return DtoStatus.InvalidParameter($"User '{username}' failed to login')");
            }

            var session = _sessionManager.CreateNewSession(userInfo.Uid);
            var token = _tokenManager.CreateNewToken(session.SessionUid, session.UserUid, autologin);
            var result = DtoStatus.Successed(token);
            _logger?.Info($"User [Name:'{userInfo.Name}'] logged in.");
            return result;
        }

        public override DtoStatus RenewJwt(string token)
        {
            if (string.IsNullOrEmpty(token) || !_tokenManager.CheckTokenExists(token))
            {
                return DtoStatus.InvalidParameter("Failed to renew token. Invalid token.");
            }

            var tokenClaims = _tokenManager.ReadTokenClaims(token);
            if (!_sessionManager.ValidateSession(tokenClaims.SessionId, tokenClaims.UserId))
            {
                return DtoStatus.InvalidParameter("Failed to renew token. Invalid token.");
            }

            var userInfo = base.FindUserById(tokenClaims.UserId);
            if (userInfo == null)
            {
                _logger?.Warn($"User '{tokenClaims.UserId}' failed to login.");
                return DtoStatus.InvalidParameter($"User '{tokenClaims.UserId}' failed to login.");
            }

            var newToken = _tokenManager.RenewToken(token);
            _logger?.Info($"User '{userInfo.Name}' logged in.");

            return DtoStatus.Successed().AddResult(ParameterUserToken, newToken);
        }

        private void RaiseUserAddedEvent(DtoUser user)
        {
            RaiseUserAddedEvent(this, user);
        }

        /// <summary>
        /// These three expose the signing key, issuer and audience that the token generator uses,
        /// so a caller can set up validation with the same values.
        /// </summary>
        public SecurityKey GetSignInKey()
        {
            return _tokenManager.TokenGenerator.SignInKey;
        }

        public string GetIssuer()
        {
            return _tokenManager.TokenGenerator.Issuer;
        }

        public string GetAudience()
        {
            return _tokenManager.TokenGenerator.Audience;
        }
    }
}
