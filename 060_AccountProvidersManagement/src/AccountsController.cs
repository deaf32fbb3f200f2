/*
 * Per-user calls are routed by the origin system of the user or context passed in, and the listing
 * merges the users of all providers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AccountProvider;
using AccountProvider.Models;
using UserManagement.DTO;

namespace AccountProvidersManagement
{
    /// <summary>
    /// Manages user accounts over several account providers; each call goes to the provider whose
    /// origin is the user's origin system, and the providers' events are raised as its own.
    /// </summary>
    public class AccountsController : IAccountController<User>, AccountProvider.IUserDataProvider
    {
        private readonly IReadOnlyList<IAccountProvider> _providers;

        /// <summary>
        /// Each event starts with an empty handler, so the forwarding lambdas can raise it without
        /// a null check.
        /// </summary>
        public event Action<UserAddedEventArgs> UserAdded = _ => { };

        public event Action<UserChangedArgs<IUserIdentity>> UserChanged = _ => { };

        public event Action<UserRemovedEventArgs> UserRemoved = _ => { };

        public AccountsController(IAccountProvider[] providers)
        {
            // The array is kept as given; a null array throws at once.
            _providers = providers ?? throw new ArgumentNullException(nameof(providers));
            // The forwarding lambdas read the event field when they run, so handlers attached to
            // this controller later still receive every provider event.
            foreach (var provider in _providers)
            {
                provider.UserAdded += args => UserAdded(args);
                provider.UserChanged += args => UserChanged(args);
                provider.UserRemoved += args => UserRemoved(args);
            }
        }

        private IAccountProvider GetProvider(string originSystem)
        {
            // The match ignores case, so 'Linux' finds a provider named 'linux'. If two providers
            // share a name, the first in the array wins; a null or unknown origin throws
            // ArgumentException.
            return _providers.FirstOrDefault(p => string.Equals(p.OriginName, originSystem, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"No account provider for the origin system '{originSystem}'.");
        }

        public UserAuthenticationContext Authenticate(IAuthenticationData authenticationData)
            => GetProvider(authenticationData.OriginSystem).Authenticate(authenticationData);

        public void ChangePassword(IUserIdentity user, string oldPassword, string newPassword)
            => GetProvider(user.OriginSystem).ChangePassword(user, oldPassword, newPassword);

        [Obsolete]
        public void ChangePassword(IUserIdentity user, string newPassword)
            => GetProvider(user.OriginSystem).ChangePassword(user, newPassword);

        public void ChangeUsername(IUserIdentity user, string newName, string password)
            => GetProvider(user.OriginSystem).ChangeUsername(user, newName, password);

        public void ChangeEmail(IUserIdentity user, string newEmail)
            => GetProvider(user.OriginSystem).ChangeEmail(user, newEmail);

        public void ChangeFullName(IUserIdentity user, string newFullName)
            => GetProvider(user.OriginSystem).ChangeFullName(user, newFullName);

        public User CreateUser(UserCreationContext creationContext)
            => GetProvider(creationContext.OriginSystem).CreateUser(creationContext);

        public bool RemoveUser(IUserIdentity user)
            => GetProvider(user.OriginSystem).RemoveUser(user);

        public User GetUser(string userName, string originSystem)
            => GetProvider(originSystem).GetUser(userName, originSystem);

        public User GetUser(IUserIdentity user)
            => GetProvider(user.OriginSystem).GetUser(user);

        /// <summary>
        /// The list is built at once, so an exception from any provider aborts the whole listing.
        /// </summary>
        public IEnumerable<User> GetUsers()
            => _providers.SelectMany(p => p.GetUsers()).ToList();
    }
}
