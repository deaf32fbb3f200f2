/*
 * Maps Linux accounts, reached through the shared PamUtilsManager instance, onto the DtoUser
 * model. Each PAM account record goes through ConvertToDtoUser, which turns a null record into a
 * null DtoUser. Creation and password change are each followed by a fresh GetUserInfo read. That
 * re-read decides the outcome: whether creation succeeded, and whether a password change raises
 * the event or throws. GetUsersInfo and AuthenticateUser log PAM exceptions and return an empty or
 * null result. GetUserInfo, TryAddUser and UpdateUserPassword let those exceptions reach the
 * caller.
 */
using NLog;

using LanroLia.Common.Authentication.DTO;
using LanroLia.Common.Log;

using LanroLia.Utils.Linux.Pam;
using LanroLia.Utils.Linux.Pam.Interop;

using System;
using System.Collections.Generic;
using System.Linq;


namespace LanroLia.Common.Authentication.AccountProviders
{
    public class LinuxAccountProvider : ISystemAccountProvider
    {
        public event EventHandler<DtoUser> UserPasswordUpdated;
        /// <summary>
        /// The logger is taken once per provider instance from the platform default.
        /// </summary>
        private ILogger _logger = PlatformLogManager.GetDefaultLogger();

        /// <summary>
        /// There is no exception handling here, so a PAM failure propagates to the caller; a null
        /// PAM record comes back as a null DtoUser.
        /// </summary>
        public DtoUser GetUserInfo(string username)
        {
            var accountInfo = PamUtilsManager.Instance.GetUserInfo(username);
            return ConvertToDtoUser(accountInfo);
        }

        public IEnumerable<DtoUser> GetUsersInfo()
        {
            try
            {
                // If PAM returns null, the ?. yields null, not an empty list. Select is deferred,
                // so ConvertToDtoUser runs when the caller enumerates, after this try block has
                // exited.
                var _users = PamUtilsManager.Instance.GetUsersInfo()?.Select(p => ConvertToDtoUser(p));
                return _users;
            }
            catch(Exception ex)
            {
                _logger.Error("PAM error: " + ex.Message);
                _logger.Trace("PAM Stack trace: " + ex.StackTrace);
                // Only an exception from the PamUtilsManager call itself lands here, and the
                // caller then gets an empty list.
                return new List<DtoUser>();
            }
        }

        public DtoUser AuthenticateUser(string username, string password, out string errorMessage)
        {
            _logger.Info("Start authenticate user [Name:'" + username + "']");

            try
            {
                // The PAM call assigns errorMessage; a null result means the credentials were not
                // accepted, and that message is logged with the username.
                var authInfo = PamUtilsManager.Instance.AuthenticateUser(username, password, out errorMessage);

                if (authInfo == null)
                {
                    _logger.Error($"Failed to authenticate user [Name:'{username}']. Error ('{errorMessage}')");
                    return null;
                }

                _logger.Info("User authenticated successfully [Name:'" + username + "']");
                return ConvertToDtoUser(authInfo);
            }
            catch(Exception ex)
            {
                _logger.Error("PAM error: " + ex.Message);
                _logger.Trace("PAM Stack trace: " + ex.StackTrace);
                // The out parameter must be assigned on this path too, so the exception message
                // becomes the caller's error text.
                errorMessage = ex.Message;
                return null;
            }
        }

        public bool TryAddUser(string username, string password, out DtoUser userInfo)
        {
            _logger.Info("Begin user creation [Name:'" + username + "']");

            // When the account already exists, userInfo carries it and false is returned. A failed
            // creation also returns false but leaves userInfo null, which is how a caller tells
            // the two cases apart.
            userInfo = GetUserInfo(username);
            if (userInfo != null)
            {
                _logger.Info($"User already exists [Name:'{userInfo.UserName}', Id:'{userInfo.Id}']");
                return false;
            }

            // The two empty strings fill the remaining AddUser arguments; any exception from
            // AddUser propagates.
            PamUtilsManager.Instance.AddUser(username, password, string.Empty, string.Empty);

            // Success is judged by reading the account back, not by anything AddUser returns.
            userInfo = GetUserInfo(username);

            if (userInfo == null)
            {
                _logger.Warn("Failed to create user [Name:'" + username + "']");
                return false;
            }

            _logger.Info($"User creation success [Username :'{userInfo.UserName}', Id:'{userInfo.Id}']");
            return true;
        }

        public void UpdateUserPassword(string username, string oldPassword, string newPassword)
        {
            _logger.Info("UpdateUserPassword started [Name:'" + username + "']");

            // The password change runs first; the re-read below confirms the account still
            // resolves before subscribers are notified.
            PamUtilsManager.Instance.ChangeUserPassword(username, oldPassword, newPassword);

            var userInfo = GetUserInfo(username);
            if (userInfo == null)
            {
                var errorText = "Failed to get user by the username '" + username + "'.";
                _logger.Error(errorText);
                throw new InvalidOperationException(errorText);
            }
            // Raised only after a successful re-read, carrying the fresh DtoUser; handlers run
            // synchronously, before the completion log.
            UserPasswordUpdated?.Invoke(this, userInfo);

            _logger.Info("UpdateUserPassword completed successfully [Name:'" + username + "']");
        }

        private DtoUser ConvertToDtoUser(AccountInfo userInfo)
        {
            if(userInfo == null)
            {
                return null;
            }

            // Only the name, id and origin ("linux", the OriginSystem of Linux accounts) are mapped;
            // the password hash is left empty.
            return new DtoUser() { Name = userInfo.Username, Id = userInfo.UserID.ToString(), AuthenticationType = "linux" };
        }
    }
}
