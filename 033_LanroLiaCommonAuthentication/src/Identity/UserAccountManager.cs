using System;
using NLog;
using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Authentication.SessionManagement;
using LanroLia.Common.Authentication.Token;
using LanroLia.Common.DTO;
using LanroLia.Common.Log;

namespace LanroLia.Common.Authentication.Identity
{
    /// <summary>
    /// Base of the account managers: the user store, tokens and sessions they share, and the operations that do
    /// not depend on how a password is checked.
    /// </summary>
    public abstract class UserAccountManager : IAccountManager
    {
        /// <summary>
        /// Result key of a user token.
        /// </summary>
        public const string ParameterUserToken = "token";

        protected ILogger _logger = PlatformLogManager.GetDefaultLogger();
        protected ITokenManager _tokenManager;
        protected IUserSessionManager _sessionManager;
        protected IPlatformUserStore _userStore;
        protected bool _isInitialized;

        public event EventHandler<UserAccountEventArgs> UserAdded;

        public abstract IAccountManager Initialize(IServiceProvider services);

        public abstract DtoStatus Login(string username, string password, bool autologin = false);

        public abstract DtoStatus RenewJwt(string token);

        /// <summary>
        /// Revokes the tokens of the token's session and ends the session.
        /// </summary>
        public virtual DtoStatus Logout(string token)
        {
            if (string.IsNullOrEmpty(token) || !_tokenManager.CheckTokenExists(token))
            {
                return DtoStatus.InvalidParameter("Failed to logout. Invalid token.");
            }

            var tokenClaims = _tokenManager.ReadTokenClaims(token);
            _tokenManager.RevokeAllTokensForSession(tokenClaims.SessionId);
            _sessionManager.RemoveSession(tokenClaims.SessionId);

            var user = FindUserById(tokenClaims.UserId);
            if (user != null)
            {
                OnLogout(user);
                _logger?.Info($"User '{user.Name}' logged out.");
            }
            return DtoStatus.Successed();
        }

        public virtual DtoStatus Register(string username, string password)
        {
            return RegisterUserOrUpdate(username, password, null, false);
        }

        /// <summary>
        /// The user of a valid token, under the result key "DtoUser".
        /// </summary>
        public virtual DtoStatus WhoAmI(string token)
        {
            if (string.IsNullOrEmpty(token) || !_tokenManager.CheckTokenExists(token))
            {
                return DtoStatus.InvalidParameter("Invalid token.");
            }

            var user = FindUserById(_tokenManager.ReadTokenClaims(token).UserId);
            if (user == null)
            {
                return DtoStatus.InvalidParameter("User is not logged in.");
            }
            return DtoStatus.Successed().AddResult(nameof(DtoUser), user);
        }

        public DtoUser FindUserByName(string name)
        {
            return string.IsNullOrEmpty(name) ? null : _userStore.FindByNameAsync(name, default).Result;
        }

        public DtoUser FindUserById(string id)
        {
            return string.IsNullOrEmpty(id) ? null : _userStore.FindByIdAsync(id, default).Result;
        }

        /// <summary>
        /// Adds the user (raising <see cref="UserAdded"/>) or, when it exists and update is allowed, sets its name
        /// and password. The user is returned under the result key "DtoUser".
        /// </summary>
        protected DtoStatus RegisterUserOrUpdate(string userName, string password, string id, bool updateIfExists)
        {
            var existing = id != null ? FindUserById(id) : FindUserByName(userName);
            DtoUser user;
            if (existing != null)
            {
                if (!updateIfExists)
                {
                    return DtoStatus.InvalidParameter($"User '{userName}' already exists.");
                }
                user = _userStore.UpdateUser(existing.Id, userName, password);
            }
            else
            {
                user = _userStore.RegisterUser(userName, password, id);
                if (user != null)
                {
                    RaiseUserAddedEvent(this, user);
                }
            }

            if (user == null)
            {
                return DtoStatus.GeneralError($"Failed to register user '{userName}'.");
            }
            return DtoStatus.Successed().AddResult(nameof(DtoUser), user);
        }

        protected void DeleteUser(DtoUser user)
        {
            _userStore.DeleteAsync(user, default).Wait();
        }

        protected void RaiseUserAddedEvent(object sender, DtoUser user)
        {
            UserAdded?.Invoke(sender, new UserAccountEventArgs(user));
        }

        protected virtual void OnLogout(DtoUser user)
        {
        }
    }
}
