/*
 * Implements the platform's account provider on ASP.NET Core Identity running entirely in memory.
 * The constructor builds a private service container holding a SignInManager over
 * RuntimeUserStore. It then seeds an admin and a user account through the same creation path any
 * caller uses. Lookups, password checks, password and name changes, and removals all go through
 * that SignInManager's UserManager. On success the matching UserAdded, UserChanged or UserRemoved
 * event is raised synchronously. Synchronous members block on their async counterparts, and
 * failures are either logged and returned as null or false, or thrown as
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using AccountProvider.Models;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using NLog;
using LanroLia.Utils;
using User = AccountProvider.Windows.User;
using LanroLia.Common.Log;

namespace AccountProvider.Windows
{
    public class WindowsAccountProvider : IAccountProvider
    {
        private readonly ILogger _logger = PlatformLogManager.GetDefaultLogger();
        /// <summary>
        /// The single Identity entry point, built once in the constructor. Its UserManager holds
        /// the only store, so all users live behind it.
        /// </summary>
        private SignInManager<User> _signInManager;

        public WindowsAccountProvider()
        {
            // Must run before seeding because CreateUser uses this manager.
            _signInManager = CreateSignInManager() ?? throw new Exception("CreateSignInManager is null");

            // Seeds the accounts. The constructor ignores the returned user, or the null returned
            // on failure.
            CreateUser(new UserCreationContext()
            {
                Username = "admin",
                Password = "<default-password>",
                OriginSystem = OriginName,
                FullName = "first last",
                Email = "email@windows.local"
            });
            CreateUser(new UserCreationContext()
            {
                Username = "user",
                Password = "<default-password>",
                OriginSystem = OriginName,
                FullName = "first last",
                Email = "email@windows.local"
            });
        }


        public AccountProvider.Models.User GetUser(UserManagement.DTO.IUserIdentity user)
        {
            return GetUser(user.Name, user.OriginSystem);
        }

        public AccountProvider.Models.User GetUser(string userName, string originSystem)
        {
            // Accepts only identities tagged with this provider's origin and throws for any other
            // before doing a lookup.
            if (originSystem != OriginName)
                throw new ArgumentException(
                    $"Invalid user identity. Expected user from '{OriginName}' account system, but current user identity use '{originSystem}' user.");

            return GetUser(userName);
        }

        public IEnumerable<AccountProvider.Models.User> GetUsers()
        {
            // Each enumeration reads a new snapshot of the store.
            return _signInManager.UserManager.Users;
        }

        public UserAuthenticationContext Authenticate(IAuthenticationData authenticationData)
        {
            // Blocks until the async check finishes. GetResult rethrows the original exception
            // rather than an AggregateException.
            return AuthenticateAsync(authenticationData).GetAwaiter().GetResult();
        }

        public async Task<UserAuthenticationContext> AuthenticateAsync(IAuthenticationData authenticationData)
        {
            _logger.Info("Start authenticate user '" + authenticationData.Username + "'");

            // The lookup ignores case, so Admin finds the admin account.
            var user = await _signInManager.UserManager.FindByNameAsync(authenticationData.Username);
            // Short-circuiting skips the password check when no user exists. CheckPasswordAsync
            // verifies the password against the stored hash.
            var isAuthorized = user != null && await _signInManager.UserManager.CheckPasswordAsync(user, authenticationData.Password);

            // On failure the context gets an empty string instead of a user.
            return isAuthorized 
                ? new UserAuthenticationContext(await _signInManager.UserManager.FindByNameAsync(authenticationData.Username))
                : new UserAuthenticationContext("");
        }

        public void ChangeFirstName(UserManagement.DTO.IUserIdentity user, string newFirstName)
        {

        }

       
        public AccountProvider.Models.User CreateUser(UserCreationContext creationContext)
        {
            return CreateUserAsync(creationContext).GetAwaiter().GetResult();
            
        }

        public async Task<AccountProvider.Models.User> CreateUserAsync(UserCreationContext creationContext)
        {
            _logger.Info("Begin user creation... [Username = '" + creationContext.Username + "']");

            // The Id comes from GuidHelper applied to the username plus a fixed suffix, not from
            // the store.
            var guid = GuidHelper.GetGuid(creationContext.Username + "internal").ToString();

            var user = new User(guid, creationContext.Username, creationContext.OriginSystem)
            {
                Email = creationContext.Email,
                FullName = creationContext.FullName
            };

            // Identity validates the password against the loosened options, hashes it and then
            // calls the store. If the Id is already stored, the store's ArgumentException
            // propagates out of this call instead of appearing in result.
            var result = await _signInManager.UserManager.CreateAsync(user, creationContext.Password);

            if (!result.Succeeded)
            {
                // Only the first error is logged, and the caller gets null rather than the errors.
                var error = result.Errors.FirstOrDefault()?.Description;
                _logger?.Error("Failed to register user '" + user.Name + "'. Error: " + error);
                return null;
            }

            _logger.Info($"User creation success... [Username = '{user.Name}', Id = '{user.Id}']");
            // Runs after the user is stored, and subscribers receive the password exactly as the
            // caller gave it.
            RaiseUserAddedEvent(user, creationContext.Password);
            return user;
        }

        public void ChangePassword(UserManagement.DTO.IUserIdentity user, string oldPassword, string newPassword)
        {
            _logger.Info("ChangePassword started [Name:'" + user.Name + "']");
            
            // An exception from the async change skips the completion log. This includes a failed
            // IdentityResult turned into InvalidOperationException.
            ChangePasswordAsync(user, oldPassword, newPassword).GetAwaiter().GetResult();

            _logger.Info("ChangePassword completed successfully [Name:'" + user.Name + "']");
        }

        [Obsolete]
        public void ChangePassword(UserManagement.DTO.IUserIdentity user, string newPassword)
        {
        }

        public void ChangeUsername(UserManagement.DTO.IUserIdentity user, string newName, string password)
        {
            // Exact, case-sensitive match on Name, unlike the ignore-case FindByNameAsync. Returns
            // null if nothing matches.
            var registeredUser = GetUserByName(user.Name);
            var changeNameResult = _signInManager.UserManager.SetUserNameAsync(registeredUser, newName).GetAwaiter().GetResult();

            // Only errors reported through IdentityResult are handled here; they are logged and
            // rethrown as InvalidOperationException.
            if (!changeNameResult.Succeeded)
            {
                var error = changeNameResult.Errors.FirstOrDefault()?.Description;
                _logger?.Error($"Failed to change user name. [User: '{user.Name}']. Error: " + error);
                throw new InvalidOperationException($"Failed to change user name. [User: '{user.Name}'].Error: " + error);
            }

            // The event carries the identity as passed in, with its current name as OldName.
            RaiseUserChangedEvent(user, user.Name, password);
        }

        public async Task ChangePasswordAsync(UserManagement.DTO.IUserIdentity userIdentity, string oldPassword, string newPassword)
        {
            // A name without an exact match gives null, which UserManager.ChangePasswordAsync
            // rejects with ArgumentNullException.
            var user = GetUserByName(userIdentity.Name);
            // UserManager checks oldPassword against the stored hash before replacing it, then
            // calls UpdateAsync on the store.
            var changePasswordResult = await _signInManager.UserManager.ChangePasswordAsync(user, oldPassword, newPassword);

            if (!changePasswordResult.Succeeded)
            {
                var error = changePasswordResult.Errors.FirstOrDefault()?.Description;
                _logger?.Error($"Failed to change user password. [User: '{user.Name}']. Error: " + error);
                throw new InvalidOperationException($"Failed to change user password. [User: '{user.Name}'].Error: " + error);
            }

            _logger?.Info($"User '{user.Name}' password changed.");
            // OldName is null here because only the password changed.
            RaiseUserChangedEvent(userIdentity, null, newPassword);
        }

        public void ChangeEmail(UserManagement.DTO.IUserIdentity user, string newEmail)
        {

        }

        public void ChangeLastName(UserManagement.DTO.IUserIdentity user, string newLastName)
        {

        }

        public AccountProvider.Models.User GetUser(string username)
        {
            return GetUserByName(username);
        }

        public bool RemoveUser(UserManagement.DTO.IUserIdentity user)
        {
            return RemoveUserAsync(user).GetAwaiter().GetResult();
        }

        public async Task<bool> RemoveUserAsync(UserManagement.DTO.IUserIdentity user)
        {
            var registeredUser = GetUserByName(user.Name);

            // A null registeredUser makes DeleteAsync throw. Otherwise the store reports Success
            // even if the Id was already gone.
            var removeUserResult = await _signInManager.UserManager.DeleteAsync(registeredUser);

            // The event is raised only after a successful delete.
            if (removeUserResult.Succeeded) RaiseUserRemovedEvent(user);

            return removeUserResult.Succeeded;
        }


        internal User GetUserByName(string username)
        {
            // Case-sensitive comparison on Name over a new snapshot. The first match wins, or null
            // if none matches.
            return _signInManager.UserManager.Users.FirstOrDefault(p => p.Name == username);
        }


        public string OriginName => AccountProviderDescriptor.OriginSystem;
        public event Action<UserAddedEventArgs> UserAdded;
        public event Action<UserChangedArgs<UserManagement.DTO.IUserIdentity>> UserChanged;
        public event Action<UserRemovedEventArgs> UserRemoved;

        /// <summary>
        /// Builds a standalone container with Identity core, default token providers,
        /// authentication and data-protection services, and RuntimeUserStore as the store. The
        /// SignInManager is resolved directly from the root provider.
        /// </summary>
        private SignInManager<User> CreateSignInManager()
        {
            var services = new ServiceCollection();

            var identityBuilder = services.AddIdentityCore<User>(o =>
            {
                o.Password.RequireDigit = false;
                o.Password.RequireLowercase = false;
                o.Password.RequireUppercase = false;
                o.Password.RequireNonAlphanumeric = false;
                // With the rules above, any password of at least one character passes validation,
                // e.g. x.
                o.Password.RequiredLength = 1;
            }).AddDefaultTokenProviders();

            services.AddAuthenticationCore();
            services.AddDataProtection();

            identityBuilder.AddUserStore<RuntimeUserStore>();

            identityBuilder.AddSignInManager<SignInManager<User>>();

            // GetService returns null instead of throwing when resolution fails, and the
            // constructor turns that null into an exception.
            return services.BuildServiceProvider().GetService<SignInManager<User>>();
        }

        public void ChangeFullName(UserManagement.DTO.IUserIdentity user, string newFullName)
        {
            throw new NotSupportedException("Changing the full name is not supported.");
        }

        private void RaiseUserChangedEvent(UserManagement.DTO.IUserIdentity user, string oldName, string newPassword)
        {
            var args = new UserChangedArgs<UserManagement.DTO.IUserIdentity>()
            {
                User = user,
                OldName = oldName,
                NewPassword = newPassword
            };

            // Handlers run synchronously on the calling thread. With no subscribers, nothing
            // happens.
            UserChanged?.Invoke(args);
        }
        private void RaiseUserAddedEvent(User user, string password)
        {
            var args = new UserAddedEventArgs()
            {
                User = user,
                Password = password
            };

            UserAdded?.Invoke(args);
        }

        private void RaiseUserRemovedEvent(UserManagement.DTO.IUserIdentity user)
        {
            var args = new UserRemovedEventArgs()
            {
                User = user
            };

            UserRemoved?.Invoke(args);
        }
    }
}
