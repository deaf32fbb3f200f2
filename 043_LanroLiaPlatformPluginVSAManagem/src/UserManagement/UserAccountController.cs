/*
 * Validates and carries out local account operations on top of AccountsController, and keeps a
 * creation-time record for each created user in a separate additional-data service. Creation and
 * edits first check field lengths, throwing InvalidActionException before anything is changed;
 * creation then stores the account and records its UTC creation time. Edits apply email and full
 * name, then password, then username, in that order. The constructor re-raises the accounts
 * controller's added, changed and removed events as its own, and on a change that carries an old
 * name it runs the SSH-related username handling synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using global::UserManagement.DTO;
using AccountProvider.Models;
using LanroLia.Common.Log;
using AccountProvidersManagement;
using LanroLia.Platform.Plugin.VSAManagement.LocalizationResources;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.ActionsValidation.Exceptions;
using LanroLia.Platform.Plugin.VSAManagement.UserManagement.AccountManagement;

namespace LanroLia.Platform.Plugin.VSAManagement.UserManagement
{
    internal class UserAccountController : IUserAccountController
    {
        private const int UserMaxLength = 32;
        /// <summary>
        /// Equals FullNameMaxLength plus EmailMaxLength (32 + 42), so any pair that breaks this
        /// combined limit also breaks one of the single-field limits.
        /// </summary>
        private const int FieldsMaxLength = 74;
        private const int FullNameMaxLength = 32;
        private const int EmailMaxLength = 42;

        private AccountsController _accountsController;
        private IUserChangeHandler _userChangeHandler;
        private NLog.ILogger _logger = PlatformLogManager.GetDefaultLogger();
        private IUserAccountAdditionalDataService _acountAdditionalDataService;

        /// <summary>
        /// Each event starts with an empty handler, so it always has at least one subscriber and
        /// raising it never finds null.
        /// </summary>
        public event Action<AccountProvider.Models.UserAddedEventArgs> UserAdded = data => { };
        public event Action<UserChangedArgs<IUserIdentity>> UserChanged = data => { };
        public event Action<UserRemovedEventArgs> UserRemoved = data => { };

        public UserAccountController(AccountsController accountsController,
                                     IUserChangeHandler userChangeHandler,
                                     IUserAccountAdditionalDataService acountAdditionalDataService)
        {
            _accountsController = accountsController;
            _userChangeHandler = userChangeHandler;
            _acountAdditionalDataService = acountAdditionalDataService;

            _accountsController.UserAdded += RaiseUserAddedEvent;
            // Order matters: external UserChanged listeners are subscribed before OnUserChanged,
            // so for each change they are notified before the SSH username handling runs.
            _accountsController.UserChanged += RaiseUserChangedEvent;
            _accountsController.UserChanged += OnUserChanged;
            _accountsController.UserRemoved += RaiseUserRemovedEvent;
        }

        /// <summary>
        /// Add new user to the VSA local user system.
        /// </summary>
        public IUserIdentity CreateUser(UserCreationContext creationContext)
        {
            // All checks run before the account is created, so an over-long value throws
            // InvalidActionException and nothing is stored.
            ValidateUserName(creationContext.Username);
            ValidateFieldsLength(creationContext.FullName, creationContext.Email);
            ValidateUserEmail(creationContext.Email);
            ValidateUserFullName(creationContext.FullName);

            // An empty or null origin is replaced by the System origin on a copy, leaving the
            // caller's context object unchanged.
            if (string.IsNullOrEmpty(creationContext.OriginSystem))
            {
                creationContext = CloneCreationContextWithOrigin(creationContext, AccountProviderOrigin.System);
            }

            var userIdentity = _accountsController.CreateUser(creationContext);
            
            // The creation-time record is written only after the accounts controller returns the
            // new identity, and its time is the current UTC time at this point.
            SaveUserAdditionalData(userIdentity);

            return userIdentity;
        }

        private void ValidateUserName(string username)
        {
            // A null username passes because the lifted comparison null > 32 is false; a
            // 33-character name throws.
            if(username?.Length > UserMaxLength)
            {
                throw new InvalidActionException(string.Format(Error.ERR_MSG_INVALID_USER_LENGTH, username, UserMaxLength));
            }
        }

        private void ValidateFieldsLength(string fullName, string email)
        {
            // Nulls count as length 0. Example: a 40-character full name with a 35-character email
            // totals 75 and throws here with the combined message, before the per-field checks
            // run.
            if( (fullName?.Length ?? 0) + (email?.Length ?? 0) > FieldsMaxLength)
            {
                throw new InvalidActionException(Error.ERR_MSG_FULNAME_AND_EMAIL_TOO_LONG);
            }
        }

        private void ValidateUserEmail(string email)
        {
            if(email?.Length > EmailMaxLength)
            {
                throw new InvalidActionException(string.Format(Error.ERR_MSG_INVALID_USER_EMAIL_LENGTH, email, EmailMaxLength));
            }
        }

        private void ValidateUserFullName(string fullName)
        {
            if(fullName?.Length > FullNameMaxLength)
            {
                throw new InvalidActionException(string.Format(Error.ERR_MSG_INVALID_USER_FULL_NAME_LENGTH, fullName, UserMaxLength));
            }
        }

        /// <summary>
        /// A null name is checked as an empty string and passes the length check; only an empty or
        /// null password throws.
        /// </summary>
        public void ValidateUserNameAndPassword(string name, string pass)
        {
            ValidateUserName(name ?? "");
            if (string.IsNullOrEmpty(pass))
            {
                throw new InvalidActionException(string.Format(Error.ERR_MSG_RENAME_USER_EMPTY_PASS_ERROR, name));
            }
        }

        public bool RemoveUser(IUserIdentity user)
        {
            return _accountsController.RemoveUser(user);
        }

        public void EditUser(UserEditContext editContext)
        {
            if(editContext.UserIdentity == null)
            {
                throw new ArgumentException("User identity cannot be null.");
            }
            
            _logger.Info($"Start account editing. [Username: {editContext.UserIdentity.Name}, Id: {editContext.UserIdentity.Id}, Origin: {editContext.UserIdentity.OriginSystem}]");
            ValidateFieldsLength(editContext.FullName, editContext.Email);
            ValidateUserEmail(editContext.Email);
            ValidateUserFullName(editContext.FullName);
            // Renaming requires a new password: a non-empty Username with an empty NewPassword
            // throws here, before any change is made.
            if (!string.IsNullOrEmpty(editContext.Username))
            {
                ValidateUserNameAndPassword(editContext.Username, editContext.NewPassword);
            }
            // Email and full name are written only when both are non-null; an empty string counts
            // as supplied and clears the value. Example: Email "a@b" with FullName null changes
            // neither and logs a warning.
            if (ValidateUserToChangeData(editContext.Email, editContext.FullName))
            {
                //AccountProvider expects that email and full name will be cleared before adding new values
                _logger.Info("Clean email: " + editContext.Email);
                _accountsController.ChangeEmail(editContext.UserIdentity, string.Empty);
                _logger.Info("Clean full name: " + editContext.FullName);
                _accountsController.ChangeFullName(editContext.UserIdentity, string.Empty);

                _logger.Info("New email: " + editContext.Email);
                _accountsController.ChangeEmail(editContext.UserIdentity, editContext.Email ?? string.Empty);
                _logger.Info("New full name: " + editContext.FullName);
                _accountsController.ChangeFullName(editContext.UserIdentity, editContext.FullName ?? string.Empty);
            }

            // The password is changed before the username, and the same NewPassword is passed
            // again to ChangeUsername below.
            if (!string.IsNullOrEmpty(editContext.NewPassword))
            {
                _logger.Info("The user's password will be changed. [Username: " + editContext.Username + "]");
                _accountsController.ChangePassword(editContext.UserIdentity, editContext.NewPassword);
            }

            // Runs last of the edits; ValidateUserNameAndPassword has already required a non-empty
            // NewPassword for this branch.
            if (!string.IsNullOrEmpty(editContext.Username))
            {
                _logger.Info("New username: " + editContext.Username);
                _accountsController.ChangeUsername(editContext.UserIdentity, editContext.Username, editContext.NewPassword ?? string.Empty);
            }
        }

        public void ChangeUserPassword(string username, string password)
        {
            // Lookup is by name within the System origin only, so accounts of other origins are
            // reported as not found; the password itself is not validated here.
            var userIdentity = _accountsController.GetUser(username, AccountProviderOrigin.System);
            if(userIdentity == null)
            {
                throw new Exception(String.Format(Error.ERR_MSG_USER_NOT_FOUND, username));
            }

            _logger.Info("The user's password will be changed. [Username: " + username + "]");
            _accountsController.ChangePassword(userIdentity, password);
        }

        public IEnumerable<User> GetUsers()
        {
            // Select is deferred, so each enumeration queries the accounts again and looks up
            // every user's additional data again.
            return _accountsController.GetUsers().Select(p => ConvertUserIdentityToUser(p));
        }

        public User GetUser(IUserIdentity userIdentity)
        {
            var user = _accountsController.GetUser(userIdentity);
            return ConvertUserIdentityToUser(user);
        }

        private User ConvertUserIdentityToUser(AccountProvider.Models.User userIdentity)
        {
            // Missing additional data gives a null creation time rather than an error.
            var userAdditionalDat = _acountAdditionalDataService.GetAdditionalData(userIdentity);
            return new User(userIdentity, userIdentity.FullName, userIdentity.Email, userAdditionalDat?.CreationTime);
        }

        private UserCreationContext CloneCreationContextWithOrigin(UserCreationContext creationContext, String origin)
        {
            return new UserCreationContext()
            {
                Username = creationContext.Username,
                Password = creationContext.Password,
                OriginSystem = origin,
                Email = creationContext.Email,
                FullName = creationContext.FullName
            };
        }

        private void OnUserChanged(UserChangedArgs<IUserIdentity> userChangedArgs)
        {
            // Without an old name there is nothing to look up in the SSH configuration, so the
            // change is only traced.
            if (userChangedArgs.OldName == null)
            {
                _logger.Trace($"Skip handling changing of username. Old username is null. [UserName: {userChangedArgs.User.Name}, Origin: {userChangedArgs.User.OriginSystem}]");
                return;
            }

            // Blocks until the asynchronous handler finishes; any exception it throws propagates
            // to the code that raised UserChanged.
            _userChangeHandler.HandleChangeUsernameAsync(userChangedArgs.User, userChangedArgs.OldName, userChangedArgs.NewPassword).GetAwaiter().GetResult();
        }

        private void RaiseUserChangedEvent(UserChangedArgs<IUserIdentity> userChangedArgs)
        {
            UserChanged?.Invoke(userChangedArgs);
        }

        private void RaiseUserAddedEvent(AccountProvider.Models.UserAddedEventArgs eventArgs)
        {
            UserAdded?.Invoke(eventArgs);
        }

        private void RaiseUserRemovedEvent(AccountProvider.Models.UserRemovedEventArgs eventArgs)
        {
            UserRemoved?.Invoke(eventArgs);
        }

        private void SaveUserAdditionalData(IUserIdentity user)
        {
            var additionalData = new UserAdditionalData(user, DateTime.UtcNow);
            
            _acountAdditionalDataService.AddUserAdditionalData(additionalData);
        }

        /// <summary>
        /// Adapting boolean condition to validate input data to actual requirements.
        /// Condition of validation for changes semantic is to change both email and fullname or none.
        /// This condition parses all combination of current and incoming input to change email and fullname.
        /// Under the requirement only data changes for a both email and fullname.
        /// </summary>
        private bool ValidateUserToChangeData(String email, String fullname)
        {
            // The result is true exactly when both values are non-null. Example: ("", "") and
            // ("x", "") pass; (null, "Ann") and (null, null) fail, the latter also logging the
            // warning.
            var result = (email == "" && fullname == "")
                         || (email == "" && fullname?.Length > 0)
                         || (fullname == "" && email?.Length > 0)
                         || fullname?.Length > 0 && email?.Length > 0;
            if (!result)
            {
                _logger.Warn("You can't change just one value Email or FullName");
            }

            return result;
        }
    }
}
