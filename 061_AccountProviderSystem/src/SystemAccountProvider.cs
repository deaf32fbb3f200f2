/*
 * Reads, authentication and password, email and full-name changes go through the shared PAM
 * utility instance. Removal and renaming run shell commands, and a failing exit code becomes an
 * exception. Creation, removal, password changes and renaming raise the matching event after they
 * succeed, while email and full-name changes raise none. Account info is mapped to User objects,
 * and a null info maps to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccountProvider.Models;
using LanroLia.Utils.Linux;
using LanroLia.Utils.Linux.Pam;
using LanroLia.Utils.Linux.Pam.Interop;
using UserManagement.DTO;

namespace AccountProvider.System
{
    /// <summary>
    /// The accounts of this Linux host: read and changed with the system user tools, authenticated
    /// through PAM. A user's id is its uid; its domain is the host name.
    /// </summary>
    internal class SystemAccountProvider : IAccountProvider
    {
        private readonly IHostDataProvider _hostDataProvider;

        public string OriginName => AccountProviderDescriptor.OriginSystem;

        /// <summary>
        /// These events may have no handlers, so each is raised with a null-conditional call.
        /// </summary>
        public event Action<UserAddedEventArgs> UserAdded;

        public event Action<UserChangedArgs<IUserIdentity>> UserChanged;

        public event Action<UserRemovedEventArgs> UserRemoved;

        public SystemAccountProvider(IHostDataProvider hostDataProvider)
        {
            _hostDataProvider = hostDataProvider;
        }

        private static PamUtilsManager Pam => PamUtilsManager.Instance;

        private User ToUser(AccountInfo info)
        {
            if (info == null)
                return null;
            // The host name is read anew for every user; with no host data provider, the domain is
            // null.
            return new User(new UserIdentity(info.UserID.ToString(), info.Username, OriginName), _hostDataProvider?.GetHostName())
            {
                FullName = info.FullName,
                Email = info.Email
            };
        }

        /// <summary>
        /// A failing exit code is turned into whatever exception ErrorHandler builds from the code,
        /// the message and the user name.
        /// </summary>
        private static void Run(string command, string username)
        {
            BashToShellAdapter.ExecuteBashCommand(command, out int exitCode, out string errorMessage);
            if (!ErrorHandler.IsSuccessfully(exitCode))
                throw ErrorHandler.GetException(exitCode, errorMessage, username);
        }

        /// <summary>
        /// Wraps the value in single quotes and writes each inner quote as '\'' so the shell reads
        /// it literally; for example, O'Neil becomes 'O'\''Neil'.
        /// </summary>
        private static string Quote(string value) => "'" + value.Replace("'", "'\\''") + "'";

        public UserAuthenticationContext Authenticate(IAuthenticationData authenticationData)
        {
            var info = Pam.AuthenticateUser(authenticationData.Username, authenticationData.Password, out string errorMessage);
            // When PAM returns no account, the context carries PAM's error message instead of a
            // user.
            return info == null ? new UserAuthenticationContext(errorMessage) : new UserAuthenticationContext(ToUser(info));
        }

        public User GetUser(string userName, string originSystem)
        {
            // A user of another origin is rejected here, before PAM is asked.
            if (!string.Equals(originSystem, OriginName, StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException($"Invalid user identity. Expected user from '{OriginName}' account system, but current user identity use '{originSystem}' user.");
            return ToUser(Pam.GetUserInfo(userName));
        }

        public User GetUser(IUserIdentity user) => GetUser(user.Name, user.OriginSystem);

        /// <summary>
        /// A null list from PAM gives an empty result.
        /// </summary>
        public IEnumerable<User> GetUsers() => (Pam.GetUsersInfo() ?? Enumerable.Empty<AccountInfo>()).Select(ToUser).ToList();

        public User CreateUser(UserCreationContext creationContext)
        {
            Pam.AddUser(creationContext.Username, creationContext.Password, creationContext.FullName, creationContext.Email);
            // The account is read back after adding, so a silent failure in AddUser still throws,
            // and the event carries the account as stored.
            var user = GetUser(creationContext.Username, OriginName)
                ?? throw new InvalidOperationException($"The user '{creationContext.Username}' was not created.");
            UserAdded?.Invoke(new UserAddedEventArgs { User = user, Password = creationContext.Password });
            return user;
        }

        public bool RemoveUser(IUserIdentity user)
        {
            // The -r flag also removes the home directory. The event is raised only if the command
            // succeeds, and success always returns true.
            Run($"userdel -r {Quote(user.Name)}", user.Name);
            UserRemoved?.Invoke(new UserRemovedEventArgs { User = user });
            return true;
        }

        public void ChangePassword(IUserIdentity user, string oldPassword, string newPassword)
        {
            Pam.ChangeUserPassword(user.Name, oldPassword, newPassword);
            UserChanged?.Invoke(new UserChangedArgs<IUserIdentity> { User = user, NewPassword = newPassword });
        }

        [Obsolete]
        public void ChangePassword(IUserIdentity user, string newPassword)
        {
            Pam.ChangeUserPassword(user.Name, newPassword);
            UserChanged?.Invoke(new UserChangedArgs<IUserIdentity> { User = user, NewPassword = newPassword });
        }

        public void ChangeUsername(IUserIdentity user, string newName, string password)
        {
            // Renames the login, moves the home directory to /home/ followed by the new name and
            // renames the group with the same old name. If groupmod fails, the login is already
            // renamed and no event is raised.
            Run($"usermod -l {Quote(newName)} -d {Quote("/home/" + newName)} -m {Quote(user.Name)}", newName);
            Run($"groupmod -n {Quote(newName)} {Quote(user.Name)}", newName);
            // The event carries the user read back under the new name, the old name and the
            // password that was passed in.
            UserChanged?.Invoke(new UserChangedArgs<IUserIdentity>
            {
                User = GetUser(newName, OriginName),
                OldName = user.Name,
                NewPassword = password
            });
        }

        /// <summary>
        /// These two changes raise no UserChanged event.
        /// </summary>
        public void ChangeEmail(IUserIdentity user, string newEmail) => Pam.ChangeEmail(user.Name, newEmail);

        public void ChangeFullName(IUserIdentity user, string newFullName) => Pam.ChangeFullName(user.Name, newFullName);
    }
}
