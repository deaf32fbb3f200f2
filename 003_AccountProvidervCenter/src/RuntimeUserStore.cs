/*
 * Keeps users and their roles in process memory behind the store interfaces that ASP.NET Identity
 * calls. Users live in a lock-guarded list owned by UserManager, which the store creates once and
 * uses for every create, find, update and delete. Roles live in a separate concurrent dictionary
 * that holds at most one role per user. Reads hand back copies of the list, so callers can
 * enumerate without holding the lock. Nothing is persisted, so all data is lost when the store is
 * discarded.
 */
using AccountProvider.vCenter.Models;
using Microsoft.AspNetCore.Identity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AccountProvider.vCenter
{
    internal class RuntimeUserStore : IUserStore<User>, IUserPasswordStore<User>, IQueryableUserStore<User>, IUserRoleStore<User>
    {
        #region Class Variables

        private UserManager _userManager;
        /// <summary>
        /// Keyed by User, whose Equals and GetHashCode use only Id, so any instance with the same
        /// Id finds the same entry; the value is the user's single role.
        /// </summary>
        private ConcurrentDictionary<User, string> _userRoles = new ConcurrentDictionary<User, string>();

        #endregion

        #region Constructors

        public RuntimeUserStore()
        {
            _userManager = new UserManager();
        }

        #endregion

        #region IDisposable Interface Implementation

        public void Dispose()
        {

        }

        #endregion

        #region IUserStore<User> Interface Implementation 


        /// <summary>
        /// Adds the user to the list. A second user with the same Id makes AddUserData throw
        /// ArgumentException, which surfaces as an exception rather than as a failed
        /// IdentityResult.
        /// </summary>
        public async Task<IdentityResult> CreateAsync(User user, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            _userManager.AddUserData(user);

            return IdentityResult.Success;
        }

        public async Task<IdentityResult> DeleteAsync(User user, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // Removal goes by Id only; a user that is not in the list is ignored and Success is
            // still returned.
            _userManager.RemoveUserData(user.Id);

            return IdentityResult.Success;
        }

        public async Task<User> FindByIdAsync(string userId, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (userId == null)
            {
                throw new ArgumentNullException(nameof(userId));
            }

            // Null was rejected above, so this only catches the empty string.
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentException("Not a valid GUID id", nameof(userId));
            }

            // Matching is an exact, case-sensitive comparison of Id; no match gives null.
            return _userManager.GetUserDataByUserId(userId);
        }

        public async Task<User> FindByNameAsync(string userName, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (userName == null)
            {
                throw new ArgumentNullException(nameof(userName));
            }

            // Searches a copy of the list and returns the first user whose UserName matches
            // ignoring case, so "JDoe" finds "jdoe"; a user with a null UserName never matches.
            return _userManager?.GetUsersData()?
                .FirstOrDefault(p => p.UserName?.Equals(userName, StringComparison.InvariantCultureIgnoreCase) ?? false);
        }

        public Task<string> GetNormalizedUserNameAsync(User user, CancellationToken cancellationToken)
        {
            // Not supported: the normalized name can be set but not read back through this store.
            throw new NotSupportedException();
        }

        public Task<string> GetPasswordHashAsync(User user, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return Task.FromResult(user.PasswordHash);
        }

        public Task<string> GetUserIdAsync(User user, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return Task.FromResult(user.Id.ToString());
        }

        public Task<string> GetUserNameAsync(User user, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            return Task.FromResult(user.UserName);
        }

        public Task<bool> HasPasswordAsync(User user, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task SetNormalizedUserNameAsync(User user, string normalizedName, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // Identity's UserManager sets this during user creation before calling CreateAsync; a
            // null name throws instead of clearing the field.
            user.NormalizedUserName = normalizedName ?? throw new ArgumentNullException(nameof(normalizedName));

            return Task.FromResult<object>(null);
        }

        public Task SetPasswordHashAsync(User user, string passwordHash, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            user.PasswordHash = passwordHash ?? throw new ArgumentNullException(nameof(passwordHash));

            return Task.FromResult<object>(null);
        }

        public Task SetUserNameAsync(User user, string userName, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public async Task<IdentityResult> UpdateAsync(User user, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            // Replaces the stored instance that has the same Id; a user not yet in the list is not
            // added, yet Success is still returned.
            _userManager.UpdateUserData(user);

            return IdentityResult.Success;
        }

        #endregion

        #region IUserRoleStore<User> Interface Implementation 

        public async Task AddToRoleAsync(User user, string roleName, CancellationToken cancellationToken)
        {
            // Each user holds one role: adding a second role replaces the first rather than adding
            // to it.
            _userRoles.AddOrUpdate(user, roleName, (o, currentRole) => roleName);
        }

        public async Task RemoveFromRoleAsync(User user, string roleName, CancellationToken cancellationToken)
        {
            // Drops the user's role whatever roleName is passed, even if it differs from the
            // stored one.
            _userRoles.Remove(user, out var _);
        }

        public async Task<IList<string>> GetRolesAsync(User user, CancellationToken cancellationToken)
        {
            if (_userRoles.TryGetValue(user, out var role))
            {
                return new List<string> { role };
            }

            return new List<string>();
        }

        public async Task<bool> IsInRoleAsync(User user, string roleName, CancellationToken cancellationToken)
        {
            // Compares with the current culture ignoring case, while GetUsersInRoleAsync uses the
            // invariant culture.
            return _userRoles.TryGetValue(user, out var role)
                && role.Equals(roleName, StringComparison.CurrentCultureIgnoreCase);
        }

        public async Task<IList<User>> GetUsersInRoleAsync(string roleName, CancellationToken cancellationToken)
        {
            // Scans a live enumeration of the dictionary and copies the matching users into a new
            // list.
            return _userRoles.Where(p => p.Value.Equals(roleName, StringComparison.InvariantCultureIgnoreCase))
                .Select(p => p.Key).ToList();
        }

        #endregion
        #region IQueryableUserStore<User>

        /// <summary>
        /// Each read builds a queryable over a fresh copy of the list, so later additions do not
        /// show in a query already obtained.
        /// </summary>
        public IQueryable<User> Users => _userManager.GetUsersData().AsQueryable();

        #endregion

    }

    /// <summary>
    /// Owns the user list; every member takes _usersLock, so reads and writes never interleave.
    /// </summary>
    internal class UserManager
    {
        #region Class variables

        private volatile List<User> _users = new List<User>();
        private readonly object _usersLock = new object();

        #endregion

        #region Public functions

        public void AddUserData(User user)
        {
            lock (_usersLock)
            {
                // Duplicates are detected by case-sensitive Id equality under the same lock as the
                // add, so two threads cannot both insert the same Id.
                if (_users.Any(p => p.Id.Equals(user.Id)))
                {
                    throw new ArgumentException($"User already added. [UserName = '{user.UserName}', Id = '{user.Id}']");
                }

                _users.Add(user);
            }
        }

        public List<User> GetUsersData()
        {
            lock (_usersLock)
            {
                // Returns a copy so the caller can enumerate or filter after the lock is released.
                return _users.ToList();
            }
        }

        public User GetUserDataByUserId(string userUid)
        {
            lock (_usersLock)
            {
                return _users.Where(user => user.Id.Equals(userUid))?.FirstOrDefault();
            }
        }

        public void RemoveUserData(string userUid)
        {
            lock (_usersLock)
            {
                int index = _users.FindIndex(p => p.Id.Equals(userUid));

                if (index >= 0 && index < _users.Count)
                {
                    _users.RemoveAt(index);
                }
            }
        }

        public void UpdateUserData(User user)
        {
            lock (_usersLock)
            {
                int index = _users.FindIndex(p => p.Id.Equals(user.Id));

                if (index >= 0 && index < _users.Count)
                {
                    // Swaps in the new instance, so fields set only on the old one are not kept.
                    _users[index] = user;
                }
            }
        }

        #endregion

    }
}
